/*
 * Identifies which of a message dialog's three buttons was chosen, as returned from its Execute
 * method.
 */
using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using daldenia.PSResourceLib;
using daldenia.PSResourceLib.Loader;
using daldenia.PSResourceLib.Controls;

namespace daldenia.PSResourceLib
{
	/// <summary>
	/// MessageDialogのExecute()の戻り値
	/// </summary>
	public enum MessageDialogResult
	{
		Button1,
		Button2,
		Button3,
	}
}
