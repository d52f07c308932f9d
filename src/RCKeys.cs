/*
 * Names the remote-control keys: enter, back, info, menu and four colors.
 */
namespace daldenia.PSResourceLib
{
	/// <summary>
	/// リモコン記号
	/// </summary>
	public enum RCKeys
	{
		Enter,
		Back,
		Info,
		ColorBlue,
		ColorRed,
		ColorGreen,
		ColorYellow,
		Menu,
	}
}
