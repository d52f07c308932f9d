/*
 * A value type pairing a tab's display text with a tag owned by the caller.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// タブの情報を表すクラス。
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct TabInfo
	{
		public TabInfo(string text, object tag)
		{
			Text = text;
			Tag = tag;
		}



		/// <summary>
		/// タブのテキスト。
		/// </summary>
		public string Text;
		/// <summary>
		/// The header draws only Text; Tag is carried for the caller.
		/// </summary>
		public object Tag;
	}
}
