/*
 * Provides the designer's drop-down editor for ControlAlignment values. EditValue hosts a
 * ControlAlignmentEditControl through the editor service and returns the alignment that control
 * reports.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Security.Permissions;

namespace daldenia.PSResourceLib.Controls.Design {
	[PermissionSet(SecurityAction.Demand, Name = "FullTrust")]	
	internal class PSControlAlignmentEditor : UITypeEditor {
		internal PSControlAlignmentEditor() {
		}
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context ) {
			return UITypeEditorEditStyle.DropDown;
		}
		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value ) {
			// A value of any other runtime type is returned unchanged, and no drop-down opens.
			if( value.GetType() != typeof(ControlAlignment) ) {
				return value;
			}
			IWindowsFormsEditorService svc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if ( svc != null ) {
				ControlAlignmentEditControl ctrl = new ControlAlignmentEditControl( svc, (ControlAlignment)value );
				// DropDownControl blocks until the drop-down closes, so SelectedAlignment is read
				// after the user has chosen.
				svc.DropDownControl( ctrl );
				return ctrl.SelectedAlignment;
			}
			return value;
		}
	}
	
}
