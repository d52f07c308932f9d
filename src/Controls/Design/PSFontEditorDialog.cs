/*
 * Edits a PSFont in a modal dialog. The constructor fills the face combo, copies size, style and
 * unit from the starting font, and stacks the inputs and buttons in a top-down flow panel. After
 * OK, EditValue reads the inputs back into a new PSFont.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Controls.Design
{
	/// <summary>
	/// PSFontEditorが表示するPSFont編集ダイアログ。
	/// The face list holds the special font types first, then the installed families; the unit of
	/// the initial font is kept.
	/// </summary>
	public class PSFontEditorDialog : Form
	{
		ComboBox face_ = new ComboBox { Width = 200 };
		/// <summary>
		/// The height limit is 1 to 500; assigning a starting size outside it throws at the height
		/// copy.
		/// </summary>
		NumericUpDown height_ = new NumericUpDown { Minimum = 1, Maximum = 500, DecimalPlaces = 2, Value = 12 };
		CheckBox bold_ = new CheckBox { Text = "Bold" };
		CheckBox italic_ = new CheckBox { Text = "Italic" };
		/// <summary>
		/// Point is the unit used when no starting font is given.
		/// </summary>
		GraphicsUnit unit_ = GraphicsUnit.Point;

		/// <param name="initial">編集前の値(nullならResourceDefaultの12pt)</param>
		public PSFontEditorDialog(PSFont initial)
		{
			Text = "PSFont";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;

			foreach (SpecialFontType t in Enum.GetValues(typeof(SpecialFontType)))
				face_.Items.Add(t);
			foreach (FontFamily ff in FontFamily.Families)
				face_.Items.Add(ff.Name);
			// Works because the combo holds the enum values themselves, so SelectedItem matches by
			// value.
			face_.SelectedItem = SpecialFontType.ResourceDefault;

			if (initial != null)
			{
				Font f = initial;
				// A special type is selected as its item, while a named face only sets the text,
				// so a name not in the list still shows.
				if (initial.SpecialType != null)
					face_.SelectedItem = initial.SpecialType.Value;
				else
					face_.Text = f.Name;
				height_.Value = (decimal)f.Size;
				bold_.Checked = f.Bold;
				italic_.Checked = f.Italic;
				unit_ = f.Unit;
			}

			// Each button's DialogResult closes the dialog with that result, with no click handler
			// needed.
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			AcceptButton = ok;
			CancelButton = cancel;
			var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true };
			panel.Controls.AddRange(new Control[] {
				new Label { Text = "Face", AutoSize = true }, face_,
				new Label { Text = "Height", AutoSize = true }, height_,
				bold_, italic_, ok, cancel });
			Controls.Add(panel);
		}

		/// <summary>
		/// 編集結果のフォント(DialogResult.OKの後に読む)。読むたびに新しいPSFontを作る。
		/// </summary>
		public PSFont EditValue
		{
			get
			{
				FontStyle style = (bold_.Checked ? FontStyle.Bold : FontStyle.Regular)
					| (italic_.Checked ? FontStyle.Italic : FontStyle.Regular);
				// A selected enum value gives a special font; anything else, including a typed
				// name, is read as a face name from Text.
				if (face_.SelectedItem is SpecialFontType)
					return new PSFont((SpecialFontType)face_.SelectedItem, (float)height_.Value, style, unit_);
				return new PSFont(face_.Text, (float)height_.Value, style, unit_);
			}
		}
	}
}
