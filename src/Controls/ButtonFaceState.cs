/*
 * Lists the states a button face can be painted in: normal, highlighted, focused, pressed and
 * disabled.
 */
using System.Windows.Forms;
using daldenia.PSResourceLib;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// Buttonの状態
	/// </summary>
	public enum ButtonFaceState
	{
		Normal,
		Hilite,
		Focus,
		Press,
		Disabled,
	}
}
