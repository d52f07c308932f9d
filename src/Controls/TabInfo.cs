using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;

namespace daldenia.PSResourceLib.Controls
{
	[StructLayout(LayoutKind.Auto)]
	public struct TabInfo
	{
		public TabInfo(string text, object tag)
		{
			Text = text;
			Tag = tag;
		}



		public string Text;
		public object Tag;
	}
}
