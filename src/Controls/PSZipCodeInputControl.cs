/*
 * Provides a seven-digit postal code entry drawn from resource images, with a hyphen after the
 * third digit. Digits change only in edit mode, which a click, the cancel command or a number
 * command enters. Entering takes a snapshot of the digits and captures the mouse. Leaving either
 * restores the snapshot or keeps the edits and raises EditCompleted if any digit changed. Painting
 * first runs updateLayout, which computes the digit, hyphen and arrow rectangles that the mouse
 * handlers later hit-test, so hit areas reflect the last paint.
 */
namespace daldenia.PSResourceLib.Controls
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;

	using daldenia.PSResourceLib;
	using daldenia.PSResourceLib.Drawing;

	[DefaultEvent("EditCompleted")]
	public class PSZipCodeInputControl : PSControl, IPSCommandReceiver
	{
		private enum EditElement
		{
			None = 0,
			Value = 1,
			UpButton = 2,
			DownButton = 3,
		}
		private enum ButtonState
		{
			None = 0,
			UpHilite = 1,
			UpPress = 2,
			DownHilite = 3,
			DownPress = 4,
		}

		/// <summary>
		/// Extra width on each side of the current digit's highlight, so the fill is 8 pixels wider
		/// than the digit cell.
		/// </summary>
		private const int EDIT_MARGIN_X = 4;

		/// <summary>
		/// One entry per digit, each kept in 0 to 9 by addValue and the Value setter.
		/// </summary>
		private int[] zipCode_ = new int[7];
		/// <summary>
		/// Copy taken on entering edit mode, used to revert on cancel and to detect changes on
		/// commit.
		/// </summary>
		private int[] oldZipCode_ = new int[7];
		/// <summary>
		/// Cursor position from 0 to 6; the command and mouse paths keep it in that range.
		/// </summary>
		private int editIndex_;
		private bool editMode_;

		private ImageElement[] bkgndImgs_;
		private ImageElement[] upButtonImgs_;
		private ImageElement[] downButtonImgs_;
		private Rectangle[] numberBounds_ = new Rectangle[7];
		private System.Windows.Forms.Padding boxMargin_;
		private System.Windows.Forms.Padding innerMargin_;

		private Brush[] textBrushes_;
		private Brush editAreaBrush_;
		private int numberInterval_;
		private Rectangle upRec_;
		private Rectangle downRec_;
		private Rectangle hyphenBounds_;
		private ButtonState buttonState_;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// 編集完了を表すイベント。
		/// </summary>
		public event EventHandler EditCompleted;

		/// <summary>
		/// 新しいインスタンスを初期化します。
		/// </summary>
		public PSZipCodeInputControl()
		{
			DefaultResourceName = "ZipCodeInput";
			InitializeComponent();
			SetStyle(ControlStyles.Selectable, true);
			SetControlOption(PSControlOption.NeedHilite, true);
		}

		protected override void ResourceChanged(ResControl rc)
		{
			// Background slots nrm, hil, focus, edit, dis are indexed by the state computed in
			// OnPaintFullImage; in the arrow arrays slot 0 is normal, 1 hilite and 2 pressed.
			bkgndImgs_ = rc.GetImages(new string[] { "bkgnd_nrm", "bkgnd_hil", "bkgnd_focus", "bkgnd_edit", "bkgnd_dis" });
			upButtonImgs_ = rc.GetImages(new string[] { "up_nrm", "up_hil", "up_prs", "up_dis" });
			downButtonImgs_ = rc.GetImages(new string[] { "down_nrm", "down_hil", "down_prs", "down_dis" });
			
			// Brush order is nrm, focus, editMode, editVal, dis; getTextBrush picks indices 0 to
			// 3.
			textBrushes_ = rc.Props.GetBrushArray(new string[] {
				"textBrush_nrm",
				"textBrush_focus",
				"textBrush_editMode",
				"textBrush_editVal",
				"textBrush_dis",
			});
			innerMargin_ = rc.Props.GetMargin("innerMargin");
			editAreaBrush_ = rc.Props.GetBrush("editAreaBrush");
			numberInterval_ = rc.Props.GetInt("numberInterval", 10);

			// 入力ボックスマージンの計算
			boxMargin_ = new System.Windows.Forms.Padding {
				Left = 0,
				Right = 0,
				Top = upButtonImgs_[0].Rect.Height,
				Bottom = downButtonImgs_[0].Rect.Height,
			};
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Value
		{
			// Builds the string from the digits without a hyphen, e.g. {1,2,3,4,5,6,7} gives
			// "1234567".
			get
			{
				string val = "";
				foreach(int i in zipCode_) {
					val += (char)('0' + i);
				}
				return val;
			}
			set
			{
				// Null resets all digits to zero without repainting.
				if(value == null) {
					zipCode_ = new int[7];
					return;
				}
				// Input must be exactly seven digits or spaces, and a space stores 0, so "123 567"
				// gives 1,2,3,0,5,6,7. Every character is checked before any digit is written, so
				// a rejected string leaves the old value. Setting does not raise EditCompleted.
				if(value.Length != zipCode_.Length) throw new ArgumentException("invalid zip code length");
				for(int i = 0; i < value.Length; i++) {
					if((value[i] != ' ' && value[i] < '0') || ('9' < value[i])) throw new ArgumentException("invalid zip digit value");
				}
				for(int i = 0; i < value.Length; i++) {
					if(value[i] == ' ')
						zipCode_[i] = 0;
					else
						zipCode_[i] = value[i] - '0';
				}

				Refresh();
			}
		}


		public PSCommandResult OnPSCommand(PSCommandEventArgs args)
		{
			var cmd = args.Command;
			// The cancel command toggles edit mode: outside it, editing starts at the first digit;
			// inside it, editing ends and keeps the edits.
			if(cmd == PSCommands.CancelButton) {
				if(editMode_ == false) {
					enterEditMode(0);
				} else {
					leaveEditMode(true);
				}
				Refresh();
				return PSCommandResult.CallDefaultProcess;

			} else {
				// DPAD直接入力を入力モードに変更
				if(editMode_ == false && PSCommands.Num1 <= cmd && cmd <= PSCommands.Num0) {
					enterEditMode(0);
				}

				if(editMode_) {
					if(PSCommands.Num1 <= cmd && cmd <= PSCommands.Num0) {
						// Relies on Num1 through Num0 being consecutive with Num0 last: Num3 gives
						// 3 - 1 + 1 = 3, and Num0 gives 0.
						int n = (cmd == PSCommands.Num0) ? 0 : (cmd - PSCommands.Num1 + 1);
						zipCode_[editIndex_] = n;
						// Writing the seventh digit ends editing and commits; otherwise the cursor
						// moves on.
						if(editIndex_ < (zipCode_.Length - 1)) {
							editIndex_++;
						} else {
							leaveEditMode(true);
						}
						this.Refresh();
						return PSCommandResult.CallDefaultProcess;
					}

					switch(cmd) {
					// These reserved commands fall through to return Pass.
					case PSCommands.Reserved5:
					case PSCommands.Reserved6:
					case PSCommands.Reserved7:
					case PSCommands.Reserved8:
					case PSCommands.Reserved9:
						break;
					// Select leaves edit mode without committing and restores the snapshot.
					case PSCommands.SelectButton:
						leaveEditMode(false);
						this.Refresh();
						return PSCommandResult.CallDefaultProcess;

					case PSCommands.BackspaceButton:
						// Backspace moves the cursor back without clearing the digit; at the first
						// digit it cancels the whole edit.
						if(editIndex_ == 0) {
							leaveEditMode(false);
						} else {
							editIndex_--;
						}
						this.Refresh();
						return PSCommandResult.CallDefaultProcess;

					case PSCommands.DpadLeft:
						if(editIndex_ > 0) {
							editIndex_--;
						}
						this.Refresh();
						return PSCommandResult.CallDefaultProcess;

					case PSCommands.DpadRight:
						if(editIndex_ < (zipCode_.Length - 1)) {
							editIndex_++;
						}
						this.Refresh();
						return PSCommandResult.CallDefaultProcess;

					case PSCommands.DpadUp:
						addValue(+1);
						return PSCommandResult.CallDefaultProcess;

					case PSCommands.DpadDown:
						addValue(-1);
						return PSCommandResult.CallDefaultProcess;

					case PSCommands.NumAsterisk:
					case PSCommands.NumSharp:
						return PSCommandResult.CallDefaultProcess;
					}
				}
			}
			// Any other command outside edit mode, and any unlisted command inside it, returns
			// Pass.
			return PSCommandResult.Pass;
		}

		/// <summary>
		/// Losing focus keeps the edits and may raise EditCompleted.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			leaveEditMode(true);
			base.OnLostFocus(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);

			if(e.Button == MouseButtons.Left) {
				// ToFreezedPoint converts the location so it can be compared with the rectangles
				// from updateLayout.
				var fp = this.ToFreezedPoint(e.Location);
				var edit = this.getPointElement(fp);
				if(edit == EditElement.Value) {
					// Clicking a digit starts editing there, or only moves the cursor if editing
					// is already under way.
					for(int i = 0; i < numberBounds_.Length; i++) {
						if(numberBounds_[i].Contains(fp)) {
							if(editMode_ == false) {
								enterEditMode(i);
							} else {
								editIndex_ = i;
								this.Refresh();
							}
							break;
						}
					}
					return;
				}

				switch(editMode_ ? edit : EditElement.None) {
				case EditElement.UpButton:
					// The arrow buttons act on mouse down, and only while editing: their
					// rectangles stay where they were last laid out.
					addValue(+1);
					buttonState_ = ButtonState.UpPress;
					this.Refresh();
					break;
				case EditElement.DownButton:
					addValue(-1);
					buttonState_ = ButtonState.DownPress;
					this.Refresh();
					break;
				}
			}
		}

		/// <summary>
		/// On release, a pressed arrow goes back to hilite if the pointer is still over it,
		/// otherwise to none.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			if(editMode_) {
				var fp = this.ToFreezedPoint(e.Location);
				if(buttonState_ == ButtonState.DownPress) {
					buttonState_ = downRec_.Contains(fp) ? ButtonState.DownHilite : ButtonState.None;
					this.Refresh();
				}
				if(buttonState_ == ButtonState.UpPress) {
					buttonState_ = upRec_.Contains(fp) ? ButtonState.UpHilite : ButtonState.None;
					this.Refresh();
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);

			if(editMode_) {
				var fp = this.ToFreezedPoint(e.Location);
				// Hover hilite changes only while no arrow is held, so a held arrow keeps its
				// pressed image until release.
				if(buttonState_ != ButtonState.DownPress && buttonState_ != ButtonState.UpPress) {
					var old = buttonState_;
					if(buttonState_ != ButtonState.UpPress && upRec_.Contains(fp)) {
						buttonState_ = ButtonState.UpHilite;
					} else if(buttonState_ != ButtonState.DownPress && downRec_.Contains(fp)) {
						buttonState_ = ButtonState.DownHilite;
					} else {
						buttonState_ = ButtonState.None;
					}
					if(old != buttonState_) {
						this.Refresh();
					}
				}
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);

			if(editMode_) {
				// Each wheel message steps one digit in the direction of its delta, however small;
				// addValue looks only at the sign.
				addValue(e.Delta);
			}
		}

		/// <summary>
		/// Arrow rectangles are tested before digits, so an arrow wins where they overlap.
		/// </summary>
		private EditElement getPointElement(System.Drawing.Point p)
		{
			// アレンジエディットボタン
			if(upRec_.Contains(p)) return EditElement.UpButton;
			if(downRec_.Contains(p)) return EditElement.DownButton;

			for(int i = 0; i < numberBounds_.Length; i++) {
				if(numberBounds_[i].Contains(p)) {
					return EditElement.Value;
				}
			}

			return EditElement.None;
		}
		
		/// <summary>
		/// Steps the current digit with wraparound: up from 9 gives 0 and down from 0 gives 9. Any
		/// n that is not positive, including 0, steps down.
		/// </summary>
		private void addValue(int n)
		{
			if(n > 0) {
				zipCode_[editIndex_] = zipCode_[editIndex_] < 9 ? (zipCode_[editIndex_] + 1) : 0;
			} else {
				zipCode_[editIndex_] = zipCode_[editIndex_] > 0 ? (zipCode_[editIndex_] - 1) : 9;
			}
			this.Refresh();
		}


		private void enterEditMode(int editIndex)
		{
			// Ignored while already editing, so the current snapshot and cursor are kept.
			if(editMode_) return;

			editIndex_ = editIndex;
			editMode_ = true;
			this.oldZipCode_ = (int[])this.zipCode_.Clone();
			// Focus is taken only if the control is selectable. Because OnLostFocus commits,
			// editing ends when focus later moves away.
			if(Selectable) this.Focus();
			this.Capture = true;

			this.Refresh();
		}

		private void leaveEditMode(bool commit)
		{
			// Capture is released even when not editing.
			this.Capture = false;

			if(editMode_) {
				editMode_ = false;
				if(commit == false) {
					zipCode_ = (int[])oldZipCode_.Clone();
				} else {
					// 値変更チェック
					for(int i = 0; i < zipCode_.Length; i++) {
						if(zipCode_[i] != oldZipCode_[i]) {
							if(EditCompleted != null) {
								EditCompleted(this, EventArgs.Empty);
							}
							break;
						}
					}
				}
				this.Refresh();
			}
		}


		protected override void OnPaintFullImage(Graphics g, Rectangle rec)
		{
			// Must run before drawing: it computes the rectangles used here and by the mouse
			// handlers.
			updateLayout(g);

			// Priority is Disabled, edit mode, Focus, Hilite, Normal, matching the background slot
			// order.
			int stateIndex;
			if(this.Enabled == false) {
				stateIndex = 4;
			} else if(editMode_) {
				stateIndex = 3;
			} else if(Focused) {
				stateIndex = 2;
			} else if(Hilite) {
				stateIndex = 1;
			} else {
				stateIndex = 0;
			}

			Rectangle bkRec = GraphicsLib.AddMargin(rec, boxMargin_);
			GraphicsLib.DrawImage(g, bkRec, bkgndImgs_[stateIndex]);
			// With no font, updateLayout computed nothing, so only the background is drawn.
			if(Font == null) return;

			// ボタン画像描画
			if(editMode_) {
				ImageElement img;
				// アレンジ編集
				if(this.buttonState_ == ButtonState.UpPress) {
					img = upButtonImgs_[2];
				} else if(this.buttonState_ == ButtonState.UpHilite) {
					img = upButtonImgs_[1];
				} else {
					img = upButtonImgs_[0];
				}
				g.DrawImage(img.Image, upRec_, img.Rect, GraphicsUnit.Pixel);

				if(this.buttonState_ == ButtonState.DownPress) {
					img = downButtonImgs_[2];
				} else if(this.buttonState_ == ButtonState.DownHilite) {
					img = downButtonImgs_[1];
				} else {
					img = downButtonImgs_[0];
				}
				g.DrawImage(img.Image, downRec_, img.Rect, GraphicsUnit.Pixel);
			}

			// 数値描画
			for(int i = 0; i < zipCode_.Length; i++) {
				string str = ((char)('0' + zipCode_[i])).ToString();
				this.drawElementText(g, str, numberBounds_[i], i);
			}
			// ハイフン描画
			drawElementText(g, "-", hyphenBounds_, -1);
		}

		/// <summary>
		/// While editing, fills a widened highlight behind the digit at the cursor, then draws the
		/// text centred in its cell. The hyphen is passed index -1, which never matches the cursor.
		/// </summary>
		private void drawElementText(Graphics g, string text, Rectangle rec, int numIndex)
		{
			if(this.editMode_ && this.editIndex_ == numIndex) {
				// 編集領域の描画
				var aeRec = rec;
				aeRec.X -= EDIT_MARGIN_X;
				aeRec.Width += EDIT_MARGIN_X * 2;
				g.FillRectangle(editAreaBrush_, aeRec);
			}

			if(Font != null) {
				g.DrawString(text, Font, this.getTextBrush(numIndex), rec, GraphicsLib.StringFormats.MiddleCenter);
			}
		}

		private Brush getTextBrush(int numIndex)
		{
			// Before resources are initialized the brush array may not be loaded, so black is
			// used.
			if(PSResource.Initialized == false) return Brushes.Black;
			if(this.editMode_ == false) {
				return this.textBrushes_[Focused ? 1 : 0];
			}

			// While editing, the digit at the cursor uses the editVal brush, and all other digits
			// and the hyphen use editMode.
			return this.textBrushes_[(numIndex == this.editIndex_) ? 3 : 2];
		}

		private void updateLayout(Graphics g)
		{
			// Layout is in the control's own coordinates, starting at the origin.
			var bounds = new Rectangle(Point.Empty, BaseBounds.Size);

			// 測る
			var font = Font;
			if(font == null) return;
			// Every digit cell is as wide as a measured "0", rounded up.
			var size = GraphicsLib.CeilSize(g.MeasureString("0", font, 0, GraphicsLib.StringFormats.MiddleCenter));
			var hsize = GraphicsLib.CeilSize(g.MeasureString("-", font, 0, GraphicsLib.StringFormats.MiddleCenter));

			// マージンを引いてインナーマージンを足す
			var bk = GraphicsLib.AddMargin(bounds, boxMargin_);
			var t = GraphicsLib.AddMargin(bk, innerMargin_);
			// Each cell advances by its width plus numberInterval_. After the third digit the
			// hyphen starts where the next digit would have, and the fourth digit follows it with
			// no interval. Example: inner left 10, digit width 12 and interval 10 put digits at
			// 10, 32 and 54, the hyphen at 76, and the fourth digit at 76 plus the hyphen width.
			for(int i = 0; i < zipCode_.Length; i++) {
				t.Width = size.Width;
				
				// ここで各数字の描画エリア矩形が確定する。
				numberBounds_[i] = t;

				t.X = t.Right + numberInterval_;
				if(i == 2) {
					t.Width = hsize.Width;
					hyphenBounds_ = t;
					t.X = t.Right;
				}
			}

			// 編集アイコン
			Rectangle rr;
			// Arrow rectangles move only while editing. They are centred on the current digit, one
			// pixel above and one pixel below the input box.
			if(editMode_) {
				rr = this.numberBounds_[this.editIndex_];
				upRec_.Size = upButtonImgs_[0].Rect.Size;
				downRec_.Size = downButtonImgs_[0].Rect.Size;
				upRec_.X = rr.X + (rr.Width - upRec_.Width) / 2;
				upRec_.Y = bk.Top - upRec_.Height - 1;
				downRec_.X = rr.X + (rr.Width - downRec_.Width) / 2;
				downRec_.Y = bk.Bottom + 1;
			}
		}


		protected override void Dispose(bool disposing)
		{
			if(disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PSZipCode
			// 
			this.Name = "ZipCodeInputControl";
			this.Size = new System.Drawing.Size(505, 86);
			this.ResumeLayout(false);
		}
	}
}
