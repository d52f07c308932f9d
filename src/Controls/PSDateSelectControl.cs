/*
 * Shows a date and time as year-month, day, hour and minute fields and lets the user change them
 * by keyboard, mouse buttons or wheel, always within a minimum and maximum. Return or a click
 * enters edit mode, which saves the starting date in oldDate_ and captures the mouse. From then
 * on, keys and clicks either move between fields or change curDate_, and every change is clamped
 * to the range. Typed digits collect in inputNum_ until applyInputNum checks them for the selected
 * field and writes them into curDate_. Leaving edit mode either restores oldDate_ or keeps the
 * edited value and raises DateTimeChanged. Painting first runs updateLayout, and hit-testing then
 * uses the rectangles it stored, so clicks rely on the last paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using daldenia.PSResourceLib.Drawing;


namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// 日付選択コントロール
	/// </summary>
	[System.ComponentModel.DefaultEvent("DateTimeChanged")]
	public class PSDateSelectControl : PSControl, IPSCommandReceiver
	{
		//メンバ変数
		private DateTime minDate_ = DateTime.MinValue;
		private DateTime maxDate_ = DateTime.MaxValue;
		private DateTime curDate_;	// 選択中の日付
		private DateTime oldDate_;	// 編集モード開始時の日付

		/// <summary>
		/// True between enterEditMode and leaveEditMode; all keyboard, wheel and button editing is
		/// ignored outside it.
		/// </summary>
		private bool editMode_;
		/// <summary>
		/// True while digits are being typed for the selected field; arrows, wheel and buttons
		/// apply those digits before they act.
		/// </summary>
		private bool numInputMode_;
		/// <summary>
		/// Typed value for the selected field, kept to its last two digits by processNumInput.
		/// </summary>
		private int inputNum_;
		private bool canEditDate_ = true;
		private bool showDate_ = true;
		private EditElement curEditElement_;

		private ImageElement [] bkgndImgs_;
		private ImageElement [] upButtonImgs_;
		private ImageElement [] downButtonImgs_;
		private Padding boxMargin_;
		private Padding innerMargin_;
		private Brush[] textBrushes_;
		private Brush editAreaBrush_;

		private Rectangle monthRec_;
		private Rectangle dayRec_;
		private Rectangle hourRec_;
		private Rectangle minRec_;
		private Rectangle upRec_;
		private Rectangle downRec_;

		private ToolTip notifyTooltip_;

		/// <summary>
		/// Hover or press state of the up/down buttons; it is drawn only in edit mode without
		/// pending digits.
		/// </summary>
		private ButtonState buttonState_;

		//イベント
		public event EventHandler DateTimeChanged;

		// [+]コンストラクタ
		public PSDateSelectControl()
		{
			DefaultResourceName = "DateSelect";
			SetControlOption (PSControlOption.NeedHilite, true);

			// DateTime.Today is midnight, so the control starts at hour 0, minute 0.
			curDate_ = DateTime.Today;
			notifyTooltip_ = new ToolTip();
		}

		/****************************************************************************
		 * IPSResourceReceiver実装
		****************************************************************************/
		// [+]ResourceChanged
		protected override void ResourceChanged(ResControl rc)
		{
			// The order of each name list sets the indexes used later: the background state index
			// in OnPaintFullImage, button indexes 0 to 2 for normal, hilite and pressed, and the
			// brush indexes in getTextBrush.
			bkgndImgs_ = rc.GetImages (
				"bkgnd_nrm", "bkgnd_hil", "bkgnd_focus", "bkgnd_edit", "bkgnd_dis");
			upButtonImgs_ = rc.GetImages (
				"up_nrm", "up_hil", "up_prs", "up_dis");
			downButtonImgs_ = rc.GetImages (
				"down_nrm", "down_hil", "down_prs", "down_dis");
			textBrushes_ = rc.Props.GetBrushArray (
				"textBrush_nrm", "textBrush_focus", "textBrush_editMode", "textBrush_editVal", "textBrush_dis");
			innerMargin_ = rc.Props.GetMargin("innerMargin");
			editAreaBrush_ = rc.Props.GetBrush ("editAreaBrush");

			// The top and bottom margins equal the button image heights, which keeps free bands
			// above and below the text box where updateLayout places the up/down buttons.
			boxMargin_ = new Padding ();
			boxMargin_.Left = 0;
			boxMargin_.Right = 0;
			boxMargin_.Top = upButtonImgs_[0].Rect.Height;
			boxMargin_.Bottom = downButtonImgs_[0].Rect.Height;
		}

		// [+]SetDateRange
		public void SetDateRange (DateTime minDate, DateTime maxDate)
		{
			// Narrowing the range pulls the current date inside it; min is not checked against
			// max, so when min exceeds max the date ends at max.
			minDate_ = minDate;
			maxDate_ = maxDate;
			if (curDate_ < minDate_)
			{
				curDate_ = minDate_;
			}
			if (curDate_ > maxDate)
			{
				curDate_ = maxDate_;
			}
			Refresh();
		}
		// [+]Date
		[System.ComponentModel.DesignerSerializationVisibility (System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable (false)]
		public DateTime Date
		{
			get
			{
				return curDate_;
			}
			set
			{
				// A value outside the range is ignored without notice, and the date stays as it
				// was.
				if ((minDate_ <= value) && (value <= maxDate_))
				{
					curDate_ = value;
					Refresh();
				}
			}
		}
		// [+]CanEditDate
		[System.ComponentModel.DefaultValue(true)]
		public bool CanEditDate
		{
			get
			{
				// Hiding the date also makes it uneditable, whatever canEditDate_ holds.
				return (ShowDate && canEditDate_);
			}
			set
			{
				if (value != canEditDate_)
				{
					canEditDate_ = value;
					Refresh();
				}
			}
		}
		// [+]ShowDate
		[System.ComponentModel.DefaultValue(true)]
		public bool ShowDate
		{
			get
			{
				return showDate_;
			}
			set
			{
				if (value != showDate_)
				{
					showDate_ = value;

					// Month or Day may be the selected field, and it is about to vanish, so the
					// edit is cancelled and the starting date restored.
					if (editMode_)
					{
						leaveEditMode(false);
					}
					Refresh();
				}
			}
		}
		

		/******************************
		 * イベント処理
		 ******************************/
		// [+]ProcessCmdKey
		protected override bool ProcessCmdKey (ref Message msg, Keys key)
		{
			// Return drives the edit cycle. Outside edit mode it enters at the first visible
			// field. With digits pending on Minute it applies them and commits. With digits
			// pending on another field it applies them and moves to the next field. With nothing
			// pending it commits and leaves.
			if (key == Keys.Return)
			{
				if (editMode_)
				{
					if (numInputMode_)
					{
						if (curEditElement_ == EditElement.Minute)
						{
							if (commitNumInput())
							{
								leaveEditMode(true);
							}
						}
						else
						{
							if (applyInputNum())
							{
								selectNextElement();
							}
						}
					}
					else
					{
						if (commitNumInput())
						{
							leaveEditMode(true);
						}
					}
				}
				else
				{
					if (ShowDate)
					{
						enterEditMode(EditElement.Month);
					}
					else
					{
						enterEditMode(EditElement.Hour);
					}
				}
				return true;
			}
			if (key == Keys.Escape)
			{
				if (editMode_)
				{
					// Escape cancels and restores oldDate_; the key is consumed even outside edit
					// mode.
					leaveEditMode(false);
				}
				return true;
			}
			if (editMode_)
			{
				if (key == Keys.Left)
				{
					// Pending digits are applied first; if they are rejected, the key is still
					// consumed but the selection does not move, so the error tooltip stays with
					// the bad value.
					if (!numInputMode_ || commitNumInput())
					{
						selectPrevElement();
					}
					return true;
				}
				// The numeric-pad decimal or separator key acts as Right only during digit entry,
				// so "4.15" types one field and jumps to the next.
				if ((key == Keys.Right) ||
				    ((numInputMode_ &&
						((key == Keys.Decimal) || (key == Keys.Separator)))))
				{
					if (!numInputMode_ || commitNumInput())
					{
						selectNextElement();
					}
					return true;
				}
				if (key == Keys.Up || 
				   (key == Keys.Add))
				{
					if (!numInputMode_ || commitNumInput())
					{
						addTime (1);
					}
					return true;
				}
				if (key == Keys.Down ||
				   (key == Keys.Subtract))
				{
					if (!numInputMode_ || commitNumInput())
					{
						addTime(-1);
					}
					return true;
				}
				if (key == Keys.Back)
				{
					// Backspace drops the last digit, for example 25 becomes 2.
					inputNum_ /= 10;
					Refresh();
					return true;
				}
				if (Keys.D0 <= key && key <= Keys.D9)
				{
					// The key code offset gives the digit, for example Keys.D7 - Keys.D0 = 7.
					if (processNumInput(key - Keys.D0))
					{
						return true;
					}
				}
				else if (Keys.NumPad0 <= key && key <= Keys.NumPad9)
				{
					if (processNumInput(key - Keys.NumPad0))
					{
						return true;
					}
				}
			}
			return base.ProcessCmdKey (ref msg, key);
		}

		public PSCommandResult OnPSCommand(PSCommandEventArgs cmd)
		{
			if (cmd.Command == PSCommands.DateSelectReset)
			{
				// The reset command feeds the digit 0 into numeric entry.
				processNumInput(0);
				return PSCommandResult.Executed;
			}
			return PSCommandResult.NotExecuted;
		}

		//[+]テンキー入力処理
		private bool processNumInput(int num)
		{
			// The first digit starts a new entry. Later digits shift left and keep two digits:
			// typing 1, 2, 5 gives 1, then 12, then 125 - 100 = 25.
			if ((0 <= num) && (num <= 9)) 
			{
				if (!numInputMode_)
				{
					numInputMode_ = true;
					inputNum_ = num;
				}
				else
				{
					inputNum_ = inputNum_ * 10 + num;
					inputNum_ -= (inputNum_ / 100) * 100;
				}

				Refresh();
				return true;
			}
			return false;
		}
		// [+]commitNumInput
		private bool commitNumInput ()
		{
			// Succeeds at once when no digits are pending; on success any open error tooltip is
			// hidden.
			if (numInputMode_)
			{
				if (!applyInputNum())
				{
					return false;
				}
			}
			notifyTooltip_.Hide (this);
			return true;
		}
		/// <summary>
		/// Builds a new date from curDate_ with the typed value put into the selected field and
		/// seconds set to 0. It clamps the result to the range and clears numeric-entry mode. It
		/// returns false, shows a tooltip and leaves digits pending when the value is invalid.
		/// Callers refresh the display.
		/// </summary>
		private bool applyInputNum()
		{
			try
			{
				DateTime newDate;
				switch(curEditElement_)
				{
					case EditElement.Month:
						// 選択可能な月が1年以内; a range of twelve months or more also takes the month
						// in the current year, bounded by the minimum's and maximum's months only in
						// their own years.
						if (minDate_.Month < maxDate_.Month ||
						    (maxDate_.Year - minDate_.Year) * 12 + maxDate_.Month - minDate_.Month >= 12)
						{
							// The allowed months depend on the current year. With a range from
							// March to October of one year, typing 2 gives firstMonth 3, so it is
							// rejected.
							int firstMonth = (curDate_.Year == minDate_.Year) ? minDate_.Month : 1;
							int lastMonth = (curDate_.Year == maxDate_.Year) ? maxDate_.Month : 12;
							if ((firstMonth <= inputNum_) && (inputNum_ <= lastMonth)) 
							{
								newDate = new DateTime(curDate_.Year, inputNum_, 
									curDate_.Day, curDate_.Hour, curDate_.Minute, 0);
							}
							else
							{
								showInputMonthErrorNotify();
								return false;
							}
						}
						// 年またぎ
						else
						{
							// The wrap case covers a range under twelve months that crosses a year
							// end. With min in November and max in February of the next year, 12
							// goes to min's year, 1 goes to max's year, and 5 is rejected.
							if (inputNum_ >= minDate_.Month)
							{
								newDate = new DateTime(minDate_.Year, inputNum_, 
									curDate_.Day, curDate_.Hour, curDate_.Minute, 0);
							}
							else if (inputNum_ <= maxDate_.Month)
							{
								newDate = new DateTime(maxDate_.Year, inputNum_, 
									curDate_.Day, curDate_.Hour, curDate_.Minute, 0);
							}
							else
							{
								showInputMonthErrorNotify();
								return false;
							}
						}
						break;
					case EditElement.Day:
						// The valid day count comes from the current year and month, so 30 is
						// rejected in a 29-day February.
						if ((1 <= inputNum_) && (inputNum_ <= getMonthDays(curDate_)))
						{
							newDate = new DateTime(curDate_.Year, curDate_.Month, 
								inputNum_, curDate_.Hour, curDate_.Minute, 0);
						}
						else
						{
							String range = "1 ～ " + getMonthDays(curDate_).ToString();
							notifyTooltip_.ToolTipTitle = Properties.Resources.Msg_InputDateRangeError;
							notifyTooltip_.Show(
								string.Format(Properties.Resources.Msg_InputDateValidNum, range)
								, this
								, new Point(0, Height));
							return false;
						}
						break;
					case EditElement.Hour:
						if ((0 <= inputNum_) && (inputNum_ < 24))
						{
							newDate = new DateTime(curDate_.Year, curDate_.Month, 
								curDate_.Day, inputNum_, curDate_.Minute, 0);
						}
						else
						{
							notifyTooltip_.ToolTipTitle = Properties.Resources.Msg_InputDateRangeError;
							notifyTooltip_.Show(
								string.Format(Properties.Resources.Msg_InputDateValidNum, "0 ～ 23")
								, this
								, new Point(0, Height));
							return false;
						}
						break;
					case EditElement.Minute:
						if ((0 <= inputNum_) && (inputNum_ < 60))
						{
							newDate = new DateTime(curDate_.Year, curDate_.Month, 
								curDate_.Day, curDate_.Hour, inputNum_, 0);
						}
						else
						{
							notifyTooltip_.ToolTipTitle = Properties.Resources.Msg_InputDateRangeError;
							notifyTooltip_.Show(
								string.Format(Properties.Resources.Msg_InputDateValidNum, "0 ～ 59")
								, this
								, new Point(0, Height));
							return false;
						}
						break;
					default:
						return false;
				}
				// A value that passes the field check can still lie outside the range; it is
				// clamped to the nearer limit rather than rejected.
				if (newDate < minDate_)
				{
					newDate = minDate_;
				}
				if (newDate > maxDate_)
				{
					newDate = maxDate_;
				}
				if (newDate != curDate_)
				{
					curDate_ = newDate;
				}
				numInputMode_ = false;
				return true;
			}
			catch (Exception e)
			{
				// DateTime throws when the kept day does not exist in the typed month, for example
				// day 31 with month 4; that case ends here with the generic range message.
				PSDebug.LogException(e);
				notifyTooltip_.ToolTipTitle = Properties.Resources.Msg_InputDateRangeError;
				notifyTooltip_.Show(
					Properties.Resources.Msg_InputDateRangeError
					, this
					, new Point(0, Height));
			}
			return false;
		}
		// [+]showInputMonthErrorNotify
		private void showInputMonthErrorNotify()
		{
			notifyTooltip_.ToolTipTitle = Properties.Resources.Msg_InputDateRangeError;
			notifyTooltip_.Show(
				string.Format(Properties.Resources.Msg_InputDateValidNum, "1 ～ 12")
				, this
				, new Point(0, Height));
		}
		// [+]getMonthDays
		private int getMonthDays(DateTime dt)
		{
			// 選択された年月の1日を取得
			dt = new DateTime(dt.Year, dt.Month, 1);

			// 翌月の1日から1日戻り、選択された月の最終日を取得する
			dt = dt.AddMonths(1);
			dt = dt.AddDays(-1);

			return dt.Day;
		}

		// [+]時刻調整処理
		private void selectPrevElement()
		{
			if (editMode_)
			{
				// The lowest reachable field is Month when the date is editable and Hour
				// otherwise.
				if (CanEditDate)
				{
					if (curEditElement_ > EditElement.Month)
					{
						curEditElement_ --;
						Refresh();
					}
				}
				else
				{
					if (curEditElement_ > EditElement.Hour)
					{
						curEditElement_ --;
						Refresh();
					}
				}
			}
		}
		// [+]selectNextElement
		private void selectNextElement()
		{
			if (editMode_)
			{
				// Minute is the last field; the button values after it in the enum are never
				// selected this way.
				if (curEditElement_ < EditElement.Minute)
				{
					curEditElement_ ++;
					Refresh();
				}
			}
		}
		// [+]addTime
		private void addTime(int add)
		{
			// Steps the selected field by add units through DateTime arithmetic, so carries pass
			// into higher fields, for example 23:59 plus one minute goes to the next day.
			// AddMonths moves the day back to the month's last day when needed. The result is
			// clamped to the range, and with no field selected nothing changes.
			try
			{
				DateTime newDate = curDate_;
				switch (curEditElement_)
				{
					case EditElement.Month:
						newDate = curDate_.AddMonths(add);
						break;
					case EditElement.Day:
						newDate = curDate_.AddDays(add);
						break;
					case EditElement.Hour:
						newDate = curDate_.AddHours (add);
						break;
					case EditElement.Minute:
						newDate = curDate_.AddMinutes (add);
						break;
				}

				if (newDate < minDate_)
				{
					newDate = minDate_;
				}
				if (newDate > maxDate_)
				{
					newDate = maxDate_;
				}
				if (newDate != curDate_)
				{
					curDate_ = newDate;
					Refresh();
				}
				return;
			}
			catch (Exception e)
			{
				// Going past DateTime's own limits throws; the error is logged and the date stays
				// unchanged.
				PSDebug.LogException(e);
			}
		}

		// [+]OnLostFocus 
		protected override void OnLostFocus (EventArgs e)
		{
			// Losing focus commits the edit, pending digits included.
			leaveEditMode (true);
			base.OnLostFocus (e);
		}
		// [+]OnMouseDown 
		protected override void OnMouseDown (MouseEventArgs e)
		{
			base.OnMouseDown (e);

			try
			{
				if (e.Button == MouseButtons.Left)
				{
					Point p = ToFreezedPoint (e.Location);
					EditElement el = getPointElement(p);

					// Outside edit mode only a click on a field starts editing; that field is
					// passed to enterEditMode, which moves Month or Day to Hour when the date is
					// not editable.
					if (!editMode_)
					{
						if (isDateElement (el)) 
						{
							enterEditMode (el);
						}
					}
					else if (numInputMode_)
					{
						// While digits are pending, clicking another field applies them first; if
						// they are rejected, the selection stays put.
						if (curEditElement_ != el)
						{
							if (commitNumInput())
							{
								if (isDateElement (el))
								{
									if (CanEditDate ||
									   ((el != EditElement.Month) &&
									    (el != EditElement.Day)	) )
									{
										curEditElement_ = el;
										Refresh();
									}
								}
							}
						}
					}
					else
					{
						// Each button click steps the value once and shows the pressed image until
						// OnMouseUp.
						if (el == EditElement.UpButton)
						{
							addTime (1);
							buttonState_ = ButtonState.UpPress;
							Refresh();
						}
						else if (el == EditElement.DownButton)
						{
							addTime (-1);
							buttonState_ = ButtonState.DownPress;
							Refresh();
						}
						else if (isDateElement (el)) 
						{
							if (CanEditDate ||
							   ((el != EditElement.Month) &&
							    (el != EditElement.Day)	) )
							{
								// Clicking the selected field again commits. Because enterEditMode
								// captures the mouse, a click outside the control arrives here as
								// None and also commits.
								if (curEditElement_ == el)
								{
									leaveEditMode (true);
								}
								else
								{
									curEditElement_ = el;
									Refresh();
								}
							}
						}
						else
						{
							leaveEditMode (true);
						}
					}
				}
			}
			catch (Exception ex)
			{
				PSDebug.LogException(ex);
			}
		}

		// [+]isDateElement
		private bool isDateElement (EditElement ee)
		{
			switch (ee)
			{
				case EditElement.Month:
				case EditElement.Day:
				case EditElement.Hour:
				case EditElement.Minute:
					return true;
				default:
					return false;
			}
		}
		// [+]getPointElement
		private EditElement getPointElement (Point p)
		{
			// The buttons are tested first so they win where they overlap a field; the rectangles
			// are those from the last updateLayout.
			if (upRec_.Contains(p))
			{
				return EditElement.UpButton;
			}
			if (downRec_.Contains(p))
			{
				return EditElement.DownButton;
			}

			// The horizontal margin of -4 matches the highlight that drawElementText draws 4
			// pixels wider on each side.
			Padding margin = new Padding (-4, 0, -4, 0);
	
			if (ShowDate)
			{
				Rectangle rM = GraphicsLib.AddMargin (monthRec_, margin);
				if (rM.Contains (p))
				{
					return EditElement.Month;
				}
				Rectangle rD = GraphicsLib.AddMargin (dayRec_, margin);
				if (rD.Contains (p))
				{
					return EditElement.Day;
				}
			}
			Rectangle rH = GraphicsLib.AddMargin (hourRec_, margin);
			if (rH.Contains (p))
			{
				return EditElement.Hour;
			}
			Rectangle rN = GraphicsLib.AddMargin (minRec_, margin);
			if (rN.Contains (p))
			{
				return EditElement.Minute;
			}
			return EditElement.None;
		}

		// [+]OnMouseUp
		protected override void OnMouseUp (MouseEventArgs e)
		{
			base.OnMouseUp (e);

			if (editMode_)
			{
				Point p = ToFreezedPoint (e.Location);
				// A press that ends over its own button leaves that button highlighted; otherwise
				// the highlight is cleared.
				if (buttonState_ == ButtonState.DownPress) 
				{
					// The two pressed states exclude each other, so at most one of these blocks
					// runs.
					buttonState_ = downRec_.Contains (p) ? ButtonState.DownHilite : ButtonState.None;
					Refresh();
				}
				if (buttonState_ == ButtonState.UpPress)
				{
					buttonState_ = upRec_.Contains (p) ? ButtonState.UpHilite : ButtonState.None;
					Refresh();
				}
			}
		}
		// [+]OnMouseMove 
		protected override void OnMouseMove (MouseEventArgs e)
		{
			base.OnMouseMove (e);

			if (editMode_ && !numInputMode_)
			{
				Point p = ToFreezedPoint (e.Location);
				// Hover tracking pauses during a press, so the pressed image stays until the
				// button is released.
				if (buttonState_ != ButtonState.DownPress &&
				    buttonState_ != ButtonState.UpPress)
				{
					ButtonState oldState = buttonState_;
					if (buttonState_ != ButtonState.UpPress && upRec_.Contains (p))
					{
						buttonState_ = ButtonState.UpHilite;
					}
					else if (buttonState_ != ButtonState.DownPress && downRec_.Contains (p))
					{
						buttonState_ = ButtonState.DownHilite;
					}
					else
					{
						buttonState_ = ButtonState.None;
					}
					// The control repaints only when the hover state changes, not on every mouse
					// move.
					if (oldState != buttonState_)
					{
						Refresh();
					}
				}
			}
		}
		// [+]OnMouseWheel 
		protected override void OnMouseWheel (MouseEventArgs e)
		{
			base.OnMouseWheel (e);

			if (editMode_ && !numInputMode_)
			{
				// One standard wheel notch reports 120, so each notch steps once; integer division
				// makes a partial delta below 120 step zero.
				addTime (e.Delta / 120);
			}
		}

		// [+]ボタン状態
		private enum ButtonState
		{
			None,
			UpHilite,
			UpPress,
			DownHilite,
			DownPress
		}

		/******************************
		 * 編集有効化
		 ******************************/
		// [+]enterEditMode
		private void enterEditMode(EditElement editElement)
		{
			// Month and Day cannot be selected when the date is not editable, so Hour is selected
			// instead.
			if (!CanEditDate)
			{
				if (editElement == EditElement.Month ||
				    editElement == EditElement.Day)
				{
					editElement = EditElement.Hour;
				}
			}

			curEditElement_ = editElement;
			// Saved so that a cancel can restore the date as it was when editing began.
			oldDate_ = curDate_;
			editMode_ = true;
			numInputMode_ = false;

			if (Selectable)
			{
				Focus();
			}
			// The mouse capture sends clicks outside the control to OnMouseDown, where they end
			// the edit.
			Capture = true;
			Refresh();
		}
		// [+]leaveEditMode
		private void leaveEditMode(bool commit)
		{
			// Capture and the tooltip are reset even when edit mode is not active.
			Capture = false;
			notifyTooltip_.Hide(this);

			if (editMode_)
			{
				editMode_ = false;
				if (!commit)
				{
					curDate_ = oldDate_; // 編集モード開始時の日付へ戻す
				}
				else
				{
					// Pending digits are applied first. The event fires whether or not they were
					// accepted, and even when the date equals oldDate_.
					if (numInputMode_)
					{
						commitNumInput();
					}
					if (DateTimeChanged != null)
					{
						DateTimeChanged (this, EventArgs.Empty);
					}
				}
				Refresh();
			}
		}

		// [+][列挙]EditElement
		private enum EditElement
		{
			None,
			Month,			// 月
			Day,			// 日
			Hour,			// 時
			Minute,			// 分
			UpButton,
			DownButton
		}

		/****************************************************************************
		 * 描画
		****************************************************************************/
		// [+]OnPaintFullImage
		protected override void OnPaintFullImage (Graphics g, Rectangle rec)
		{
			updateLayout (g);

			int st;
			// The state index follows the order of the bkgnd image list, with priority disabled,
			// then editing, focused, hilite and normal.
			if (!Enabled)
			{
				st = 4;
			}
			else if (editMode_)
			{
				st = 3;
			}
			else if (Focused)
			{
				st = 2;
			}
			else if (Hilite)
			{
				st = 1;
			}
			else
			{
				st = 0;
			}

			Rectangle rec2 = GraphicsLib.AddMargin (rec, boxMargin_);
			GraphicsLib.DrawImage (g, rec2, bkgndImgs_[st]);
			if (Font != null)
			{
				// The buttons are hidden while digits are pending, since clicks then only apply
				// digits.
				if (editMode_ && !numInputMode_)
				{
					ImageElement ib;
					if (buttonState_ == ButtonState.UpPress)
					{
						ib = upButtonImgs_[2];
					}
					else if (buttonState_ == ButtonState.UpHilite)
					{
						ib = upButtonImgs_[1];
					}
					else
					{
						ib = upButtonImgs_[0];
					}
					g.DrawImage(ib.Image, upRec_, ib.Rect, GraphicsUnit.Pixel);

					if (buttonState_ == ButtonState.DownPress)
					{
						ib = downButtonImgs_[2];
					}
					else if (buttonState_ == ButtonState.DownHilite)
					{
						ib = downButtonImgs_[1];
					}
					else
					{
						ib = downButtonImgs_[0];
					}
					g.DrawImage(ib.Image, downRec_, ib.Rect, GraphicsUnit.Pixel);
				}

				String str;
				if (ShowDate)
				{
					// During entry, the Month field shows only the typed month, not the year.
					if (editMode_ && numInputMode_ && curEditElement_ == EditElement.Month)
					{
						str = String.Format ("{0,2:D}月", inputNum_);
					}
					else
					{
						str = String.Format ("{0:D4}年{1,2:D}月", curDate_.Year, curDate_.Month);
					}
					drawElementText(g, str, monthRec_, EditElement.Month);

					if (editMode_ && numInputMode_ && curEditElement_ == EditElement.Day)
					{
						str = String.Format ("{0,2:D}日", inputNum_);
					}
					else
					{
						str = String.Format ("{0,2:D}日", curDate_.Day);
					}
					drawElementText(g, str, dayRec_, EditElement.Day);
				}
				if (editMode_ && numInputMode_ && curEditElement_ == EditElement.Hour)
				{
					str = String.Format ("{0,2:D}", inputNum_);
				}
				else
				{
					str = String.Format ("{0,2:D}", curDate_.Hour);
				}
				drawElementText(g, str, hourRec_, EditElement.Hour);

				// The colon fills the gap between the hour and minute rectangles.
				Rectangle colonRec = new Rectangle (
					hourRec_.Right, hourRec_.Top, 
					minRec_.Left - hourRec_.Right, hourRec_.Height);
				if (Font != null)
				{
					g.DrawString(":", Font, Brushes.Black, colonRec, GraphicsLib.StringFormats.MiddleCenter);
				}

				if (editMode_ && numInputMode_ && curEditElement_ == EditElement.Minute)
				{
					// Minutes are zero-padded to two digits, while hours are padded with a space.
					str = String.Format ("{0:D2}", inputNum_);
				}
				else
				{
					str = String.Format ("{0:D2}", curDate_.Minute);
				}
				drawElementText(g, str, minRec_, EditElement.Minute);

			}
		}
		// [+]drawElementText
		private void drawElementText(Graphics g, string text, Rectangle rec, EditElement el)
		{
			if (editMode_ && curEditElement_ == el)
			{
				// The highlight is widened 4 pixels on each side so the right-aligned text does
				// not touch its edges.
				Rectangle rec2 = rec;
				rec2.X -= 4;
				rec2.Width += 8;
				g.FillRectangle (editAreaBrush_, rec2);
			}
			if (Font != null)
			{
				g.DrawString(text, Font, getTextBrush(el), rec, GraphicsLib.StringFormats.MiddleRight);
			}
		}
		// [+]getTextBrush
		private Brush getTextBrush (EditElement editElement)
		{
			// Without initialized resources, stock brushes are used instead of textBrushes_, which
			// only ResourceChanged fills.
			if (!PSResource.Initialized)
			{
				if (!CanEditDate) 
				{
					if (editElement == EditElement.Month ||
						editElement == EditElement.Day)
					{
						return Brushes.Gray;
					}
				}
				return Brushes.Black;
			}

			if (!CanEditDate) 
			{
				if (editElement == EditElement.Month ||
					editElement == EditElement.Day)
				{
					return textBrushes_[4];
				}
			}
			if (editMode_)
			{
				// Indexes follow the brush list in ResourceChanged: 3 is the selected field in
				// edit mode, 2 the other fields, 1 focused, 0 normal and 4 a locked date.
				return textBrushes_[(editElement == curEditElement_) ? 3 : 2];
			}
			else
			{
				return textBrushes_[Focused ? 1 : 0];
			}
		}

		// [+]updateLayout
		private void updateLayout(Graphics g)
		{
			Rectangle rec = new Rectangle (Point.Empty, BaseBounds.Size);
			Size msMonth;
			Size msDay;
			PSFont f = Font;
			// With no font, the rectangles from the last layout stay in use.
			if (f == null)
			{
				return;
			}

			if (ShowDate)
			{
				// Fixed sample strings give each field a width that does not change with its
				// digits.
				msMonth = GraphicsLib.CeilSize (g.MeasureString(
					@"0000年 00月", f, 0, GraphicsLib.StringFormats.MiddleRight));
				msDay = GraphicsLib.CeilSize (g.MeasureString (
					@"00日", f, 0, GraphicsLib.StringFormats.MiddleRight));
			}
			else
			{
				msMonth = msDay = Size.Empty;
			}
			Size msHour = GraphicsLib.CeilSize (g.MeasureString (@"00", 
										f, 0, GraphicsLib.StringFormats.MiddleRight));
			Size msColon = GraphicsLib.CeilSize(g.MeasureString(
										@":", f, 0, 
										GraphicsLib.StringFormats.MiddleCenter));
			Size msMin = GraphicsLib.CeilSize (g.MeasureString (
										@"00", f, 0,
										GraphicsLib.StringFormats.MiddleRight));
			Rectangle noMarginRec = GraphicsLib.AddMargin(rec, boxMargin_);

			Rectangle inRec = GraphicsLib.AddMargin (noMarginRec, innerMargin_);
			if (ShowDate)
			{
				// The field rectangles are placed from left to right with 10-pixel gaps; Hour also
				// skips the colon width before Minute.
				inRec.Width = msMonth.Width;
				monthRec_ = inRec;
				inRec.X = inRec.Right + 10;

				inRec.Width = msDay.Width;
				dayRec_ = inRec;
				inRec.X = inRec.Right + 10;
			}

			inRec.Width = msHour.Width;
			hourRec_ = inRec;
			inRec.X = inRec.Right + msColon.Width + 10;

			inRec.Width = msMin.Width;
			minRec_ = inRec;

			// The buttons are placed only in edit mode with a field selected; otherwise upRec_ and
			// downRec_ keep their last positions.
			if (editMode_)
			{
				Rectangle selectRec;
				switch (curEditElement_)
				{
					case EditElement.Month:
						selectRec = monthRec_;
						break;
					case EditElement.Day:
						selectRec = dayRec_;
						break;
					case EditElement.Hour:
						selectRec = hourRec_;
						break;
					case EditElement.Minute:
						selectRec = minRec_;
						break;
					default:
						return;
				}
				upRec_.Size = upButtonImgs_[0].Rect.Size;
				downRec_.Size = downButtonImgs_[0].Rect.Size;
				// The buttons are centered over and under the selected field, 1 pixel outside the
				// box, inside the bands reserved by boxMargin_.
				upRec_.X = selectRec.X + (selectRec.Width - upRec_.Width) / 2;
				upRec_.Y = noMarginRec.Top - upRec_.Height - 1;
				downRec_.X = selectRec.X + (selectRec.Width - downRec_.Width) / 2;
				downRec_.Y = noMarginRec.Bottom + 1;
			}
		}
	}
}
