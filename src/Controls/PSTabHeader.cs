/*
 * A skinned row of tabs drawn from resource images. ResourceChanged loads the normal and selected
 * tab images (each with a highlighted variant), an underline image, the text font and brushes, and
 * the spacing values. calcTabBounds derives each tab's rectangle from those values, and both hit
 * testing and painting use it. A left press selects the tab under the pointer and raises
 * SelectedIndexChanged, and the underline is drawn on both sides of the selected tab.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;

namespace daldenia.PSResourceLib.Controls
{
	[DefaultEvent("SelectedIndexChanged")]
	public partial class PSTabHeader : PSControl
	{
		private ImageElement[] tabNrm_;
		private ImageElement[] tabSel_;
		private ImageElement underline_;
		private Font textFont_;
		private Brush[] textBrush_;
		private int leftOffset_;
		private int tabInterval_;
		private TabInfo[] tabs_;

		/// <summary>
		/// -1 means no tab. Mouse movement never resets hiliteIndex_ to -1, so painting also checks
		/// the cursor position.
		/// </summary>
		private int hiliteIndex_ = -1;
		private int selectedIndex_ = -1;


		public event EventHandler SelectedIndexChanged;


		public PSTabHeader()
		{
			InitializeComponent();
			DefaultResourceName = "TabHeader";

			SetControlOption(PSControlOption.NeedHilite, true);
			Selectable = false;
		}


		protected override void ResourceChanged(ResControl rc)
		{
			tabNrm_ = rc.GetImages(new string[] { "tabNrm_nrm", "tabNrm_hil" });
			tabSel_ = rc.GetImages(new string[] { "tabSel_nrm", "tabSel_hil" });

			underline_ = rc.GetImage("underline");

			textFont_ = rc.Props.GetFont("textFont");
			textBrush_ = rc.Props.GetBrushArray(new string[] { "textBrush_nrm", "textBrush_sel" });

			leftOffset_ = rc.Props.GetInt("leftOffset");
			tabInterval_ = rc.Props.GetInt("tabInterval");
		}


		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TabInfo[] Tabs
		{
			get { return tabs_; }
			set
			{
				tabs_ = value;
				Refresh();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectedIndex
		{
			get { return selectedIndex_; }
			set
			{
				// Valid values run from -1 to Tabs.Length - 1, and with Tabs null only -1 is
				// accepted. Example: with three tabs, 3 throws.
				if (value < -1 || (Tabs == null ? 0 : Tabs.Length) <= value)
				{
					throw new IndexOutOfRangeException();
				}
				if (value != selectedIndex_)
				{
					selectedIndex_ = value;
					if (SelectedIndexChanged != null)
					{
						SelectedIndexChanged(this, EventArgs.Empty);
					}
					Invalidate();
				}
			}
		}


		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
			{
				int idx = getPosTab(e.Location);
				if (idx != -1)
				{
					// Goes through the property, so the range check and the change event apply.
					SelectedIndex = idx;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			int newHiliteIndex = getPosTab(e.Location);
			// Leaving all tabs keeps the old index; painting relies on its own cursor check
			// instead.
			if (newHiliteIndex != -1 && hiliteIndex_ != newHiliteIndex)
			{
				hiliteIndex_ = newHiliteIndex;
				Invalidate();
			}
		}


		private int getPosTab(Point point)
		{
			Point pos = ToFreezedPoint(point);
			if (Tabs != null)
			{
				for (int i = 0; i < Tabs.Length; ++i)
				{
					Rectangle bounds = calcTabBounds(i);
					if (bounds.Contains(pos))
					{
						return i;
					}
					else if (pos.X < bounds.Left)
					{
						// Tabs run left to right, so once the point is left of a tab, no later tab
						// can contain it.
						break;
					}
				}
			}
			return -1;
		}


		protected override void OnPaintFullImage(Graphics g, Rectangle rec)
		{
			ResControl resrc = Resource;
			Rectangle tabRect;
			if (resrc == null || Tabs == null)
			{
				// Without a resource there is no underline image yet, and nothing is drawn.
				if (underline_ != null)
				{
					tabRect = rec;
					tabRect.Y = tabRect.Bottom - underline_.Rect.Height;
					GraphicsLib.DrawImage(g, tabRect, underline_);
				}
				return;
			}

			// The cursor position is read directly, so a highlighted tab that the pointer has
			// since left is drawn as normal.
			Point pos = this.ToFreezedPoint(PointToClient(Cursor.Position));
			for (int i = 0; i < Tabs.Length; ++i)
			{
				ImageElement[] imgArray = (i == selectedIndex_ ? tabSel_ : tabNrm_);
				tabRect = calcTabBounds(i);

				ImageElement img;
				if (i == hiliteIndex_ && tabRect.Contains(pos))
				{
					img = imgArray[1];
				}
				else
				{
					img = imgArray[0];
				}
				// textBrush_ holds the normal brush at index 0 and the selected brush at index 1.
				Brush textBrush = textBrush_[i == selectedIndex_ ? 1 : 0];

				GraphicsLib.DrawImage(g, tabRect, img);
				TabInfo tab = Tabs[i];
				if (string.IsNullOrEmpty(tab.Text) == false)
				{
					g.DrawString(tab.Text, textFont_, textBrush, tabRect, GraphicsLib.StringFormats.MiddleCenter);
				}
			}
			Rectangle selTabRec = calcTabBounds(selectedIndex_);
			tabRect = new Rectangle();
			tabRect.Y = rec.Bottom - underline_.Height;
			tabRect.Height = underline_.Height;
			tabRect.X = 0;
			// The underline is split into a part left of the selected tab and a part right of it,
			// leaving the space under the selected tab open.
			tabRect.Width = selTabRec.Left;
			GraphicsLib.DrawImage(g, tabRect, underline_);
			tabRect.X = selTabRec.Right;
			tabRect.Width = rec.Right - selTabRec.Right;
			GraphicsLib.DrawImage(g, tabRect, underline_);
		}


		Rectangle calcTabBounds(int idx)
		{
			// Every tab takes the size of the first selected-tab image and sits on the bottom edge
			// of BaseBounds. Example: leftOffset 10, width 80, interval 4 and idx 2 give X = 10 +
			// 160 + 8 = 178.
			ImageElement tab = tabSel_[0];
			Rectangle tabRect;

			tabRect = new Rectangle();
			tabRect.X = leftOffset_ + tab.Width * idx + tabInterval_ * idx;
			tabRect.Y = this.BaseBounds.Height - tab.Height;
			tabRect.Width = tab.Width;
			tabRect.Height = tab.Height;
			return tabRect;
		}
	}
}
