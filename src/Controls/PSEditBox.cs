/*
 * Skinned single-line edit field that draws its text as an image and shows a hidden borderless
 * TextBox child only while editing. A left-button release or Return enters edit mode; Return,
 * losing focus or losing mouse capture commits the TextBox text into Text, and Escape discards it.
 * While editing, commands are refused through OnPSCommand. The face is drawn from five images and
 * brushes chosen by state: disabled, editing, focused, highlighted or normal.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Controls {
	/// <summary>
	/// EditBoxの基本クラス
	/// </summary>
	public class PSEditBox : PSControl, IPSCommandReceiver {

		public PSEditBox() {
			// Used by checkResourceAttached when no ResourceName is set; NeedHilite makes mouse
			// enter and leave repaint.
			DefaultResourceName = @"EditBox";
			SetControlOption(PSControlOption.NeedHilite, true);

			// The in-place editor is a borderless child kept hidden until edit mode; its text is
			// copied into Text when the edit is committed.
			editBox = new TextBox();
			editBox.BorderStyle = BorderStyle.None;
			editBox.Visible = false;
			editBox.Leave += new EventHandler(editBox_Leave);
			editBox.KeyDown += new KeyEventHandler(editBox_KeyDown);
			editBox.MouseCaptureChanged += new EventHandler(editBox_MouseCaptureChanged);
			editBox.ImeMode = ImeMode.Off;
			this.Controls.Add(editBox);
		}

		#region resource
		ImageElement[] bkgndImg_;
		Padding editMargin_;
		Padding textMargin_;

		/// <summary>ebCommon.ebFaceを展開</summary>
		protected override void ResourceChanged(ResControl rc) {
			// Images and brushes are loaded in the order normal, highlighted, focused, editing,
			// disabled, which matches the indices used in OnPaintFullImage.
			bkgndImg_ = rc.GetImages(new string[] {
				@"bkgnd_nrm",
				@"bkgnd_hil",
				@"bkgnd_focus",
				@"bkgnd_edit",
				@"bkgnd_dis"
				}, false);
			textMargin_ = rc.Props.GetMargin(@"textMargin");
			editMargin_ = rc.Props.GetMargin(@"editMargin");
			textBrush_ = rc.Props.GetBrushArray(
				@"textBrush_nrm",
				@"textBrush_hil",
				@"textBrush_focus",
				@"textBrush_edit",
				@"textBrush_dis"
				);

			editBox.BackColor = rc.Props.GetColor(@"editBackColor");
			// The editor's text color follows the focused-state brush only when that brush is
			// solid.
			if (textBrush_[2] is SolidBrush) {
				editBox.ForeColor = ((SolidBrush)textBrush_[2]).Color;
			}
		}
		#endregion

		#region Inputer
		TextBox editBox;

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			// Goes through PSControl.Refresh, so a parent-painted box redraws through its parent.
			Refresh();
		}
		public int MaxLength {
			get { return editBox.MaxLength; }
			set { editBox.MaxLength = value; }
		}
		
		/// <summary>
		/// Return toggles edit mode and is consumed; other keys take the normal path.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			if (keyData == Keys.Return) {
				if (!editMode_) enterEditMode();
				else leaveEditMode(true);
				return true;
			} else return base.ProcessCmdKey(ref msg, keyData);
		}

		#endregion

		#region receiver
		// 編集中ならコマンドを無視
		public PSCommandResult OnPSCommand(PSCommandEventArgs e) {
			if (editMode_) return PSCommandResult.doIgnoreAll;
			return PSCommandResult.doNothing;
		}
		#endregion

		#region Input
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp(e);
			if (e.Button == MouseButtons.Left) {
				// Capture is released before editing starts so the TextBox can take capture
				// itself.
				Capture = false;
				enterEditMode();
			}
		}
		void editBox_Leave(object sender, EventArgs e) {
			leaveEditMode(true);
		}
		void editBox_KeyDown(object sender, KeyEventArgs e) {
			// Return commits and Escape discards; other keys are left to the TextBox.
			switch (e.KeyData) {
				case Keys.Return:
					leaveEditMode(true);
					break;
				case Keys.Escape:
					leaveEditMode(false);
					break;
			}
		}

		private void editBox_MouseCaptureChanged(object sender, EventArgs e) {
			// Losing capture while visible, for example after a click elsewhere, commits the edit.
			if (editBox.Visible && !editBox.Capture) {
				// ロストキャプチャで
				leaveEditMode(true);
			}
		}
		#endregion
		#region EditMode
		bool editMode_ = false;
		void enterEditMode() {
			if (!editMode_) {
				// Nothing happens without a sized font, so a box with no Font never enters edit
				// mode.
				if (SizedFont != null) {
					editBox.Font = SizedFont;
					editBox.Text = Text;
					// Places the caret after the last character.
					editBox.SelectionStart = Text.Length;
					// Bounds are the client area inset by editMargin_, then the box is centered
					// vertically; Height 40 with an editor height of 20 gives Top 10.
					editBox.Bounds = GraphicsLib.AddMargin(ClientRectangle, editMargin_);

					// 中央配置
					editBox.Top = (Height - editBox.Height) / 2;

					editBox.Visible = true;
					editBox.Focus();
					// Capture is taken after focus, so a later loss of either ends the edit
					// through the handlers above.
					editBox.Capture = true;
					editMode_ = true;
					ImeControl.ShowImeWindow(Handle, true);

					Refresh();
				}
			}
		}
		void leaveEditMode(bool commit) {
			// 一度だけ通るようにする
			if (editMode_) {
				// The flag is cleared first because hiding the TextBox and calling Focus can raise
				// Leave or capture changes that call back here; those calls then return at once.
				editMode_ = false;
				if (commit) Text = editBox.Text;
				editBox.Capture = false;
				editBox.Visible = false;
				ImeControl.ShowImeWindow(Handle, false);
				Focus();
				Rectangle rec = ClientRectangle;
				// The client rectangle in screen coordinates is tested against the cursor; if the
				// cursor is outside, hilite is cleared and capture released.
				rec.Offset(PointToScreen(Point.Empty));
				if(!rec.Contains(Cursor.Position)) {
					Hilite = false;
					Capture = false;
				}

				Refresh();
			}
		}
		#endregion

		#region Paint
		Brush[] textBrush_;
		protected override void OnPaintFullImage(Graphics g, Rectangle rec) {
			ImageElement back;
			Brush tb;
			// State priority is disabled, then editing, focused, highlighted, normal.
			if (!Enabled) {
				back = bkgndImg_[4];
				tb = textBrush_[4];
			} else if (editMode_) {
				back = bkgndImg_[3];
				tb = textBrush_[3];
			} else if (Focused) {
				back = bkgndImg_[2];
				tb = textBrush_[2];
			} else if (Hilite) {
				back = bkgndImg_[1];
				tb = textBrush_[1];
			} else {
				back = bkgndImg_[0];
				tb = textBrush_[0];
			}
			GraphicsLib.DrawImage(g, rec, back);
			// While editing the TextBox shows the text, so none is drawn here; otherwise it is
			// clipped to the area inside textMargin_ and drawn with the base Font, the full image
			// being at base resolution.
			if (!editMode_ && !string.IsNullOrEmpty(Text)) {
				Rectangle textRec = GraphicsLib.AddMargin(rec, textMargin_);
				if (Font != null) {
					using (new GraphicsLib.ClipRegionHolder(g, textRec)) {
						g.DrawString(Text, Font, tb,
								textRec, GraphicsLib.StringFormats.MiddleLeft);
					}
				}
			}
		}
		#endregion
	}
}
