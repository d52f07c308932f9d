/*
 * Lists window display modes; None is an alias with the same value as Unknown.
 */
namespace daldenia.PSResourceLib.Controls
{
	public enum PSWindowMode
	{
		Unknown,
		None = Unknown,
		Normal,
		Maximized,
		Minimize,
		Restore,
	}
}
