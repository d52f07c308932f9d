/*
 * A resource-skinned text label that lets mouse input pass through unless NotifyEvent is set, can
 * draw a framed background image, and can scroll long single-line text like a marquee. The text,
 * alignment, wrap and mnemonic settings feed one cached StringFormat that updateFormat rebuilds.
 * For scrolling, a 33 ms timer waits until the restart interval has passed since the last wait
 * began, then advances the offset 3 pixels per tick and repaints. OnPaintOverImage shifts the text
 * by that offset and ends the pass once little of the text remains, which restarts the wait.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
	public class PSLabel : PSControl
	{
		StringFormat strFmt_;
		ContentAlignment textAlign_ = ContentAlignment.TopLeft;
		bool noWrap_ = false;
		bool useMnemonic_ = false;
		bool notifyEvent_ = false;
		string text_ = "";
		bool showBkgndFrame_ = false;
		ImageElement bkgndImg_;
		Padding innerMargin_;
		bool autoScroll_ = false;
		bool inScroll_ = false;
		int scrollOffset_ = 0;
		int scrollWaitStartTime_ = 0;
		Timer scrollTimer_;
		int firstScrollWait_ = 5000;
		int scrollRestartInterval_ = 30000;


		public PSLabel()
		{
			DefaultResourceName = "Label";
			SetStyle(ControlStyles.Selectable, false);
			// Builds strFmt_ up front, so it already exists before the first paint.
			updateFormat();
		}


		protected override void ResourceChanged(ResControl rc)
		{
			// The frame image and inner margin are read only while the frame is shown; the
			// BackgroundFrame setter calls this again when the frame is turned on later.
			if (this.BackgroundFrame)
			{
				bkgndImg_ = rc.TryGetImage("bkgnd");
				innerMargin_ = rc.Props.GetMargin("innerMargin", Padding.Empty);
			}
			SetControlOption(PSControlOption.DirectDrawing, this.BackgroundFrame == false);
		}


		protected override void Dispose(bool disposing)
		{
			if (disposing && scrollTimer_ != null)
			{
				scrollTimer_.Dispose();
				scrollTimer_ = null;
			}
			if (disposing)
			{
				PSTools.SafeDispose(ref strFmt_);
			}
			base.Dispose(disposing);
		}


		[Browsable(true)]
		[Editor(typeof(daldenia.PSResourceLib.Controls.Design.PSMultilineTextEditor), typeof(UITypeEditor))]
		public override string Text
		{
			get
			{
				return text_;
			}
			set
			{
				// Setting the same text raises no TextChanged, so the scroll state is not reset.
				if (value != text_)
				{
					text_ = value;
					OnTextChanged(EventArgs.Empty);
				}
			}
		}

		[DefaultValue(ContentAlignment.TopLeft)]
		public ContentAlignment TextAlign
		{
			get { return textAlign_; }
			set
			{
				if (value != textAlign_)
				{
					textAlign_ = value;
					updateFormat();
					Invalidate();
				}
			}
		}

		[DefaultValue(false)]
		public bool BackgroundFrame
		{
			get { return showBkgndFrame_; }
			set
			{
				if (showBkgndFrame_ != value)
				{
					showBkgndFrame_ = value;
					if (value && Created && null != Resource)
					{
						ResourceChanged(Resource);
					}
					SetControlOption(PSControlOption.DirectDrawing, this.BackgroundFrame == false);
					Invalidate();
				}
			}
		}

		[DefaultValue(false)]
		public bool NoWrap
		{
			get
			{
				return noWrap_;
			}
			set
			{
				if (value != noWrap_)
				{
					noWrap_ = value;
					updateFormat();
					Invalidate();
				}
			}
		}

		[DefaultValue(false)]
		public bool UseMnemonic
		{
			get
			{
				return useMnemonic_;
			}
			set
			{
				if (value != useMnemonic_)
				{
					useMnemonic_ = value;
					updateFormat();
					Invalidate();
				}
			}
		}

		[DefaultValue(false)]
		public bool NotifyEvent
		{
			get
			{
				return notifyEvent_;
			}
			set
			{
				notifyEvent_ = value;
			}
		}

		[DefaultValue(false)]
		public bool AutoScroll
		{
			get
			{
				return autoScroll_;
			}
			set
			{
				if (autoScroll_ != value)
				{
					autoScroll_ = value;
					// In the designer no timer is started, so the label never scrolls there.
					if (PSDebug.IsDesignMode == false)
					{
						if (autoScroll_)
						{
							// Scrolling assumes one vertically centered line, so wrapping is
							// turned off and alignment is forced to middle-left.
							this.TextAlign = ContentAlignment.MiddleLeft;
							this.NoWrap = true;
							scrollTimer_ = new Timer();
							// Starting the wait now means the first scroll begins after a full
							// ScrollRestartInterval, unless a later text change shortens it to
							// FirstScrollWait.
							scrollWaitStartTime_ = Environment.TickCount;
							scrollOffset_ = 0;
							inScroll_ = false;
							scrollTimer_.Interval = 33;
							scrollTimer_.Tick += new EventHandler(scrollTimer__Tick);
							scrollTimer_.Start();
						}
						else
						{
							if (scrollTimer_ != null)
							{
								scrollTimer_.Dispose();
								scrollTimer_ = null;
							}
							scrollOffset_ = 0;
							inScroll_ = false;
						}
					}
				}
			}
		}

		[DefaultValue(5000)]
		public int FirstScrollWait
		{
			get { return firstScrollWait_; }
			set { firstScrollWait_ = value; }
		}

		[DefaultValue(30000)]
		public int ScrollRestartInterval
		{
			get { return scrollRestartInterval_; }
			set
			{
				// Accepts 0 to 600000 milliseconds inclusive; anything else throws.
				if (value < 0 || 600000 < value)
				{
					throw new ArgumentException();
				}
				scrollRestartInterval_ = value;
			}
		}


		void scrollTimer__Tick(object sender, EventArgs e)
		{
			int tickCount = Environment.TickCount;
			if (inScroll_ == false)
			{
				// While waiting, nothing moves or repaints until the interval has elapsed.
				if (tickCount - scrollWaitStartTime_ >= scrollRestartInterval_)
				{
					inScroll_ = true;
					scrollOffset_ = 0;
				}
			}
			else
			{
				scrollOffset_ += 3;
				this.Refresh();
			}
		}


		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WinAPI.WM_NCHITTEST && PSDebug.IsDesignMode == false && notifyEvent_ == false)
			{
				// HTTRANSPARENT makes Windows send the mouse message to the window underneath, so
				// the label does not block clicks on what it overlays.
				m.Result = WinAPI.HTTRANSPARENT;
				return;
			}
			base.WndProc(ref m);
		}


		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (PSDebug.IsDesignMode == false)
			{
				if (autoScroll_)
				{
					// Backdating the wait start makes the first scroll come after FirstScrollWait
					// instead of the full interval: with the defaults, start = now - (30000 -
					// 5000), so 5000 ms later the 30000 ms check passes.
					scrollWaitStartTime_ = Environment.TickCount - (scrollRestartInterval_ - FirstScrollWait);
					scrollOffset_ = 0;
					inScroll_ = false;
				}
				this.Refresh();
			}
		}


		protected override void OnPaintDesignModeImage(Graphics g, Rectangle rec)
		{
			using (Brush brush = new SolidBrush(Color.FromArgb(0xF0, 0xF0, 0xF0)))
			{
				g.FillRectangle(brush, this.ClientRectangle);
			}
			using (Pen pen = new Pen(Brushes.Gray, 1))
			{
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				g.DrawRectangle(pen, new Rectangle(0, 0, rec.Width - 1, rec.Height - 1));
			}
			if (Font != null)
			{
				// Very bright text on the light design-time fill gets a dark gray outline, drawn
				// at four diagonal one-pixel offsets before the real text.
				if (this.ForeColor.GetBrightness() > 0.8)
				{
					using (Brush brush = new SolidBrush(System.Drawing.Color.DarkGray))
					{
						g.DrawString(Text, Font, brush,
							new Rectangle(rec.X + 1, rec.Y + 1, rec.Width, rec.Height), strFmt_);
						g.DrawString(Text, Font, brush,
							new Rectangle(rec.X + 1, rec.Y - 1, rec.Width, rec.Height), strFmt_);
						g.DrawString(Text, Font, brush,
							new Rectangle(rec.X - 1, rec.Y - 1, rec.Width, rec.Height), strFmt_);
						g.DrawString(Text, Font, brush,
							new Rectangle(rec.X - 1, rec.Y + 1, rec.Width, rec.Height), strFmt_);
					}
				}
				using (Brush brush = new SolidBrush(this.ForeColor))
				{
					g.DrawString(Text, Font, brush, rec, strFmt_);
				}
			}
		}


		protected override void OnPaintFullImage(Graphics g, Rectangle rec)
		{
			if (showBkgndFrame_ && bkgndImg_ != null)
			{
				GraphicsLib.DrawImage(g, rec, bkgndImg_);
				rec = GraphicsLib.AddMargin(rec, innerMargin_);
			}
		}

		protected override void OnPaintOverImage(Graphics g, Rectangle rec, float sizeRate)
		{
			if (string.IsNullOrEmpty(this.Text) == false)
			{
				Rectangle trec;
				if (showBkgndFrame_)
				{
					// The inner margin is scaled by SizeRatio so it matches the sized drawing.
					trec = GraphicsLib.AddMargin(rec, innerMargin_.Multiply(SizeRatio));
				}
				else
				{
					trec = rec;
				}

				Drawing.PSFont font = this.SizedFont;
				if (font != null)
				{
					using (Brush brush = new SolidBrush(this.ForeColor))
					{
						if (inScroll_ == false)
						{
							g.DrawString(Text, font, brush, trec, strFmt_);
						}
						else
						{
							using (new GraphicsLib.ClipRegionHolder(g, trec))
							{
								SizeF textSize = g.MeasureString(Text, font);
								if (textSize.Width > rec.Width)
								{
									// The offset is counted in unscaled pixels and converted by
									// sizeRate. Example: with a width of 300, text 600 wide and
									// sizeRate 1, the pass ends once the offset exceeds 500,
									// leaving under 100 pixels of text, and the wait restarts.
									int offsetEx = (int)(scrollOffset_ * sizeRate);
									if (textSize.Width - offsetEx < rec.Width / 3)
									{
										inScroll_ = false;
										scrollOffset_ = 0;
										scrollWaitStartTime_ = Environment.TickCount;
									}
									if (inScroll_)
									{
										// Moving the left edge left while widening by the same
										// amount keeps the right edge fixed.
										trec.X -= offsetEx;
										trec.Width += offsetEx;
									}
								}
								g.DrawString(Text, font, brush, trec, strFmt_);
							}
						}
					}
				}
			}
		}


		private void updateFormat()
		{
			StringFormat format = new StringFormat();
			if (NoWrap)
			{
				format.FormatFlags = StringFormatFlags.NoWrap;
			}
			if (UseMnemonic)
			{
				format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			}
			else
			{
				format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
			}
			format.Trimming = StringTrimming.None;
			GraphicsLib.SetTextAlignFormat(format, this.TextAlign);
			// The previous format is disposed before it is replaced, so each rebuild releases the
			// old GDI+ object.
			PSTools.SafeDispose(ref strFmt_);
			strFmt_ = format;
		}
	}
}
