/*
 * Provides a modal designer editor for PSFont values. EditValue shows a PSFontEditorDialog seeded
 * with the current value and returns the dialog's EditValue only when the dialog ends with OK.
 */
using System;

using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using daldenia.PSResourceLib.Drawing;
using System.Security.Permissions;

namespace daldenia.PSResourceLib.Controls.Design {
	[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]	
	public class PSFontEditor : UITypeEditor {
		public PSFontEditor() {
		}
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context ) {
			return UITypeEditorEditStyle.Modal;
		}
		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value ) {
			// A null value still opens the dialog, passed as a null PSFont. A non-null value of
			// another type is returned untouched.
			if( value != null && value.GetType() != typeof(PSFont) ) {
				return value;
			}
			IWindowsFormsEditorService svc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if ( svc != null ) {
				// The using block disposes the dialog after its result has been read.
				using( PSFontEditorDialog dlg = new PSFontEditorDialog( (PSFont)value ) ) {
					if( svc.ShowDialog( dlg ) == DialogResult.OK ) {
						value = dlg.EditValue;
					}
				}
			}
			return value;
		}
	}

}
