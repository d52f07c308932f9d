/*
 * Design-time parent designer whose CanParent check accepts PSHeader controls as children and
 * refuses any other control.
 */
namespace daldenia.PSResourceLib.Controls
{
	using System.Windows.Forms;
	using System.Windows.Forms.Design;

	public class PSListBoxDesigner : ParentControlDesigner
	{
		public PSListBoxDesigner()
			: base()
		{
		}

		public override bool CanParent(Control control)
		{
			return control is PSHeader;
		}
	}
}
