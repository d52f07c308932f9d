/*
 * Draws a bar of remote-control key hints and lets the user click them. SetInfo, or the Infos
 * setter, turns each InputInfoData into an internal entry by matching its key against the static
 * RCKeyMap, which supplies the icon resource name, the default alignment and the command.
 * ResourceChanged loads the font, brush, spacing and highlight settings, and fetches icons for any
 * entries already present. OnPaintFullImage splits the visible entries into center, left and right
 * groups and passes each group through drawAligns to drawAlign, which records every entry's
 * LastBounds. The mouse handlers hit-test against those recorded bounds, so highlighting and
 * InputInfoDataClicked respond only to entries that have been painted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using System.ComponentModel;
using System.Windows.Forms;

using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// リモコンキーと表示ラベルの位置指定
	/// </summary>
	[Serializable]
	public class InputInfoData
	{
		/// <summary>
		/// リモコンキー
		/// </summary>
		public RCKeys Key { get; set; }
		/// <summary>
		/// 表示ラベル
		/// </summary>
		public string Text { get; set; }
		/// <summary>
		/// 表示位置
		/// </summary>
		public InputInfoDataAlign Align { get; set; }
		/// <summary>
		/// 表示状態
		/// </summary>
		public bool Visible { get; set; }

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		public InputInfoData()
		{
		}

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		/// <param name="org"></param>
		public InputInfoData(InputInfoData org)
		{
			// Copies the four public properties. The Infos getter passes internal entries here, so
			// callers get plain snapshots without bounds, highlight, binding or images.
			this.Align = org.Align;
			this.Key = org.Key;
			this.Text = org.Text;
			this.Visible = org.Visible;
		}

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		/// <param name="key">リモコンキー</param>
		/// <param name="text">表示ラベル</param>
		public InputInfoData( RCKeys key, string text )
		{
			// Default is not drawn as such: SetInfo replaces it with the key's DefaultAlign from
			// RCKeyMap, and painting counts any leftover Default as center.
			this.Align = InputInfoDataAlign.Default;
			this.Key = key;
			this.Text = text;
			this.Visible = true;
		}

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		/// <param name="key">リモコンキー</param>
		/// <param name="text">表示ラベル</param>
		/// <param name="visibile">表示有無</param>
		public InputInfoData( RCKeys key, string text, bool visibile )
		{
			this.Align = InputInfoDataAlign.Default;
			this.Key = key;
			this.Text = text;
			this.Visible = visibile;
		}

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		/// <param name="key">リモコンキー</param>
		/// <param name="text">表示ラベル</param>
		/// <param name="align">表示位置</param>
		public InputInfoData( RCKeys key, string text, InputInfoDataAlign align )
		{
			this.Align = align;
			this.Key = key;
			this.Text = text;
			this.Visible = true;
		}

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		/// <param name="key">リモコンキー</param>
		/// <param name="text">表示ラベル</param>
		/// <param name="align">表示位置</param>
		/// <param name="visible">表示状態</param>
		public InputInfoData( RCKeys key, string text, InputInfoDataAlign align, bool visible )
		{
			this.Align = align;
			this.Key = key;
			this.Text = text;
			this.Visible = visible;
		}
	}

	/// <summary>
	/// Carries the RCKeyMap command bound to the clicked entry, not the key itself.
	/// </summary>
	public class InputInfoBarEventArgs : EventArgs
	{
		public PSCommands Command;

		public InputInfoBarEventArgs(PSCommands cmd)
		{
			this.Command = cmd;
		}
	}

	/// <summary>
	/// 黒い帯で表示される情報源です。
	/// </summary>
	[DefaultEvent("InputInfoDataClicked")]
	public class PSInputInfoBar : PSControl
	{
		/// <summary>
		/// Entries in display order. The list stays null until SetInfo first runs, so every handler
		/// checks for null before using it.
		/// </summary>
		private List<InputInfoDataInner> infoData_;
		private Drawing.PSFont textFont_;
		private Brush textBrush_;
		/// <summary>
		/// iconTextInterval_ is the pixel gap between an icon and its label. keyInterval_ counts in
		/// the width of every group, but it is only inserted between drawn entries in the center
		/// group.
		/// </summary>
		private int iconTextInterval_;
		private int keyInterval_;
		private ImageElement hiliteImage_;
		/// <summary>
		/// Each side of this margin widens the highlight image beyond an entry's bounds. The same
		/// margin also adjusts the layout rectangle and, negated, each group's clip.
		/// </summary>
		private Padding hiliteMargin_;

		public event InputInfoBarEventHandler InputInfoDataClicked;

		#region ■構成メソッド

		/// <summary>
		/// デフォルトコンストラクタ
		/// </summary>
		public PSInputInfoBar()
		{
			DefaultResourceName = "InputInfoBar";

			SetControlOption( PSControlOption.NeedHilite, true );

			this.Selectable = false;
		}

		/// <summary>
		/// Each entry gets three images named after its ResName with _nrm, _hil and _prs. drawAlign
		/// uses index 0 normally and index 1 while highlighted.
		/// </summary>
		protected override void ResourceChanged( ResControl rc )
		{
			// フォント
			textFont_ = rc.Props.GetFont("font");
			textBrush_ = rc.Props.GetBrush("textBrush");
			iconTextInterval_ = rc.Props.GetInt("iconTextInterval");
			keyInterval_ = rc.Props.GetInt("keyInterval");

			hiliteImage_ = rc.GetImage("hilite");
			hiliteMargin_ = rc.Props.GetMargin("hiliteMargin");

			// SetInfo only fetches images when a resource exists, so entries set before any
			// resource get their icons here.
			if ( infoData_ != null ) {
				foreach ( InputInfoDataInner iid in infoData_ ) {
					iid.Image = rc.GetImages(
						iid.BindKeyData.ResName + "_nrm",
						iid.BindKeyData.ResName + "_hil",
						iid.BindKeyData.ResName + "_prs");
				}
			}

			Refresh();
		}
		
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
		}

		#endregion

		#region ■プロパティ

		/// <summary>
		/// リモコンキーと表示ラベルの位置の情報を指定します。
		/// </summary>
		[Browsable(false)]
		public InputInfoData[] Infos
		{
			// Returns new copies each time. Editing the returned elements does not change the bar;
			// pass the edited array back through Infos or SetInfo.
			get
			{
				List<InputInfoData> result = new List<InputInfoData>();
				if ( infoData_ != null ) {
					foreach ( InputInfoDataInner iid in infoData_ ) {
						result.Add( new InputInfoData(iid) );
					}
				}
				return result.ToArray();
			}
			set
			{
				SetInfo( value );
			}
		}

		/// <summary>
		/// リモコンキーと表示ラベルの位置の情報を指定します。
		/// </summary>
		public void SetInfo( IEnumerable<InputInfoData> infoData )
		{
			// Builds a fresh list and swaps it in, which drops earlier highlight and LastBounds
			// state. A null argument produces an empty list, so painting then returns early.
			List<InputInfoDataInner> tmpData = new List<InputInfoDataInner>();
			if ( infoData != null ) {
				foreach ( InputInfoData iid in infoData ) {
					InputInfoDataInner iidlv
						= new InputInfoDataInner(iid);

					// Linear search where the first matching key wins. A key missing from RCKeyMap
					// keeps its given Align and gets no binding or images.
					foreach ( RCKeyMapData rcm in RCKeyMap ) {
						if ( rcm.Key == iidlv.Key ) {
							// Only Default is replaced. For example, RCKeys.Back with Default
							// becomes Left, while Back with an explicit Right stays Right.
							if ( iidlv.Align == InputInfoDataAlign.Default )
								iidlv.Align = rcm.DefaultAlign;
							iidlv.BindKeyData = rcm;
							if ( Resource != null ) {
								iidlv.Image = Resource.GetImages(
									rcm.ResName + "_nrm",
									rcm.ResName + "_hil",
									rcm.ResName + "_prs");
							}
							break;
						}
					}
					tmpData.Add( iidlv );
				}
			}
			infoData_ = tmpData;
			Refresh();
		}

		/// <summary>
		/// リモコンキーと表示ラベルの位置の情報の有効/無効を指定します。
		/// </summary>
		public void SetInfoVisible( RCKeys key, bool bl )
		{
			// Changes only the first entry with this key. If that entry already has the requested
			// state, the method returns without repainting.
			if ( infoData_ != null ) {
				for ( int ii = 0; ii < infoData_.Count; ii++ ) {
					if ( infoData_[ii].Key == key ) {
						if ( infoData_[ii].Visible == bl )
							break;

						InputInfoDataInner iiindata = infoData_[ii];
						iiindata.Visible = bl;
						infoData_[ii] = iiindata;
						Refresh();
						break;
					}
				}
			}
		}

		/// <summary>
		/// リモコンキーと表示ラベルの位置の情報の表示文字列を指定します。
		/// </summary>
		public void SetInfoText( RCKeys key, string text )
		{
			// Changes only the first entry with this key. Unlike SetInfoVisible, it repaints even
			// when the text is unchanged.
			if ( infoData_ != null ) {
				for ( int ii = 0; ii < infoData_.Count; ii++ ) {
					if ( infoData_[ii].Key == key ) {
						InputInfoDataInner iiindata = infoData_[ii];
						iiindata.Text = text;
						infoData_[ii] = iiindata;
						Refresh();
						break;
					}
				}
			}
		}
		#endregion

		#region ■オーバーライドメソッド

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if ( infoData_ != null ) {
				// The mouse location goes through ToFreezedPoint before being compared with
				// LastBounds, the same as in OnMouseClick.
				Point pt = ToFreezedPoint(e.Location);

				foreach ( InputInfoDataInner iid in infoData_ ) {

					// An entry highlights only when it is visible, under the pointer and bound to
					// a command other than None; the Info key is mapped to None. Each change of
					// state invalidates the control.
					if ( iid.Visible && iid.LastBounds.Contains(pt)
						&& iid.BindKeyData.Command != PSCommands.None	) {

						if ( !iid.Hilite ) {
							iid.Hilite = true;
							Invalidate();
						}

					}
					else {
						if ( iid.Hilite ) {
							iid.Hilite = false;
							Invalidate();
						}
					}

				}
			}

			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// When the pointer leaves the control, every remaining highlight is cleared.
			base.OnMouseLeave(e);

			if ( infoData_ != null ) {
				foreach ( InputInfoDataInner iid in infoData_ ) {
					if ( iid.Hilite ) {
						iid.Hilite = false;
						Invalidate();
					}
				}
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);

			// Only a left click counts. The first visible, command-bound entry containing the
			// point raises the event, and the search stops there.
			if ( e.Button == MouseButtons.Left ) {
				if ( infoData_ != null ) {
					Point pt = ToFreezedPoint(e.Location);
					foreach ( InputInfoDataInner iid in infoData_ ) {

						if ( iid.Visible && iid.LastBounds.Contains(pt)
							&& iid.BindKeyData.Command != PSCommands.None ) {

							if ( InputInfoDataClicked != null )
								InputInfoDataClicked(this, new InputInfoBarEventArgs(iid.BindKeyData.Command));
							break;
						}
					}
				}
			}
		}

		protected override void OnPaintFullImage(Graphics g, Rectangle rec)
		{
			// Nothing is drawn for a null or empty list.
			if ( infoData_ == null || infoData_.Count == 0 )
				return;

			// Slots are 0 for center, 1 for left and 2 for right; Default or any other value
			// counts as center. Only visible entries are counted.
			int[] partsCntByAlign = new int[3] { 0, 0, 0 };
			foreach ( InputInfoDataInner iid in infoData_ ) {
				if ( !iid.Visible ) continue;

				int al;
				switch ( iid.Align ) {
				case InputInfoDataAlign.Center: al = 0; break;
				case InputInfoDataAlign.Left:	al = 1; break;
				case InputInfoDataAlign.Right:	al = 2; break;
				default:						al = 0; break;
				}

				partsCntByAlign[al]++;
			}

			// アイコンサイズ＋最大６文字。アイコンサイズ＋最大文字の長さ
			int infoSize = infoData_[0].Image[0].Width + iconTextInterval_;

			// Every slot starts from the first entry's normal icon width plus the icon–text gap.
			// Center then reserves the width of a six-character sample string, and left and right
			// a four-character one. drawAligns widens a slot when a label is longer.
			int[] infoSizeByAlign = new int[3];
			infoSizeByAlign[ 0 ] = infoSize
				+ (int)Math.Ceiling(g.MeasureString("□□□□□□", textFont_).Width);
			infoSizeByAlign[ 1 ] = infoSize
				+ (int)Math.Ceiling(g.MeasureString("□□□□", textFont_).Width);
			infoSizeByAlign[ 2 ] = infoSize
				+ (int)Math.Ceiling(g.MeasureString("□□□□", textFont_).Width);

			int[] areaSizeByAlign = new int[3];
			// Group width is slot × count + keyInterval_ × (count − 1). For example, a 100 px
			// slot, 10 px interval and 3 center entries give 320 px; an empty group gets 0.
			for ( int ii = 0; ii < 3; ii++ ) {
				if ( partsCntByAlign[ii] == 0 )
					areaSizeByAlign[ii] = 0;
				else
					areaSizeByAlign[ii] = infoSizeByAlign[ii] * partsCntByAlign[ii]
						+ keyInterval_ * (partsCntByAlign[ii] - 1);
			}

			// The row height comes from the first entry's normal icon, and the row is vertically
			// centered in the adjusted rectangle.
			int baseHeight = infoData_[0].Image[0].Rect.Height;

			Rectangle allRect = rec.AddMargin(hiliteMargin_);
			// Example: a height of 40 and baseHeight of 24 move Y down by 8.
			allRect.Y += (allRect.Height - baseHeight) / 2;
			allRect.Height = baseHeight;

			// Each group sets its own clip, so the original clip is saved here and restored after
			// all three groups are drawn.
			Region clip = g.Clip;
			#region Centerパーツの描画
			// The center region starts after the left group's width and loses the widths of both
			// side groups. If nothing remains, center entries are skipped. Otherwise they are
			// drawn from that region's left edge with keyInterval_ between them.
			if ( areaSizeByAlign[0] > 0 ) {
				int width;
				width = keyInterval_;

				Rectangle rc = allRect;
				rc.X += areaSizeByAlign[1];
				rc.Width -= (areaSizeByAlign[1] + areaSizeByAlign[2]);
				if ( rc.Width > 0 ) {
					g.SetClip(rc.AddMargin(Padding.Empty - hiliteMargin_));

					Rectangle rc2 = allRect;
					rc2.X = rc.X;
					rc2.Width = areaSizeByAlign[0];

					drawAligns(
						g, rc2,
						infoSizeByAlign[0], width, InputInfoDataAlign.Center);
				}
			}
			#endregion

			#region Leftパーツの描画
			// The left group starts at the row's left edge. Its clip is capped at half the
			// control's Width, so a longer group is cut off.
			if ( areaSizeByAlign[1] > 0 ) {
				Rectangle rc = allRect;
				rc.Width = Math.Min(areaSizeByAlign[1], Width/2);

				g.SetClip(rc.AddMargin(Padding.Empty - hiliteMargin_));

				drawAligns(g, rc, infoSizeByAlign[1], 0, InputInfoDataAlign.Left);
			}
			#endregion

			#region Rightパーツの描画
			// X is placed from the full group width, but the width is capped at half the control's
			// Width. For example, Right 600, area 250 and Width 400 give X 350 and width 200, so
			// the rightmost 50 px fall outside the clip.
			if ( areaSizeByAlign[2] > 0 ) {
				Rectangle rc = allRect;
				rc.X = rc.Right - areaSizeByAlign[2];
				rc.Width = Math.Min(areaSizeByAlign[2], Width/2);

				g.SetClip(rc.AddMargin(Padding.Empty - hiliteMargin_));

				drawAligns(g, rc, infoSizeByAlign[2], 0, InputInfoDataAlign.Right);
			}
			#endregion
			// Restores the clip saved before the groups were drawn.
			g.Clip = clip;
			clip.Dispose();
		}

		/// <summary>
		/// One row of the key table: icon resource base name, alignment used when an entry asks for
		/// Default, and the command sent on click.
		/// </summary>
		struct RCKeyMapData
		{
			public RCKeys Key;
			public string ResName;
			public InputInfoDataAlign DefaultAlign;
			public PSCommands Command;

			public RCKeyMapData( RCKeys key, string resName, InputInfoDataAlign defaultAlign, PSCommands cmd )
			{
				this.Key = key;
				this.ResName = resName;
				this.DefaultAlign = defaultAlign;
				this.Command = cmd;
			}
		}

		/// <summary>
		/// Adds drawing state to an entry. LastBounds is rewritten on every paint, Hilite is
		/// toggled by the mouse handlers, and BindKeyData and Image are set by SetInfo or
		/// ResourceChanged.
		/// </summary>
		class InputInfoDataInner : InputInfoData
		{
			public Rectangle LastBounds;		// 描画した位置
			public bool Hilite;					// ハイライトするのか
			public RCKeyMapData BindKeyData;
			public ImageElement[] Image;

			public InputInfoDataInner( InputInfoData iid )
			{
				this.Align = iid.Align;
				this.Key = iid.Key;
				this.Text = iid.Text;
				this.Visible = iid.Visible;
			}
		}

		/// <summary>
		/// Only these keys get icons and commands. Info is bound to None, so it is drawn but never
		/// highlights or raises a click.
		/// </summary>
		static readonly RCKeyMapData[] RCKeyMap = new RCKeyMapData[] {
						new RCKeyMapData( RCKeys.Enter,		"rcEnter",		InputInfoDataAlign.Center,	PSCommands.Enter ),
						new RCKeyMapData( RCKeys.Back,		"rcBack",		InputInfoDataAlign.Left,	PSCommands.Back ),
						new RCKeyMapData( RCKeys.Info,		"rcInfo",		InputInfoDataAlign.Center,	PSCommands.None ),
						new RCKeyMapData( RCKeys.ColorBlue,	"rcColorBlue",	InputInfoDataAlign.Center,	PSCommands.Blue ),
						new RCKeyMapData( RCKeys.ColorRed,	"rcColorRed",	InputInfoDataAlign.Center,	PSCommands.Red ),
						new RCKeyMapData( RCKeys.ColorGreen,"rcColorGreen",	InputInfoDataAlign.Center,	PSCommands.Green ),
						new RCKeyMapData( RCKeys.ColorYellow,"rcColorYellow",InputInfoDataAlign.Center,	PSCommands.Yellow ),
						new RCKeyMapData( RCKeys.Menu,		"rcMenu",		InputInfoDataAlign.Right,	PSCommands.Menu ),
		};

		/// <summary>
		/// Lays out the visible entries of one alignment in list order, starting at alignRec.X.
		/// Each entry's box is at least infoSize wide, and the next box starts at the previous
		/// right edge plus addInterval.
		/// </summary>
		private void drawAligns(
			Graphics g, Rectangle alignRec, int infoSize, int addInterval,
			InputInfoDataAlign align )
		{
			Rectangle rc = alignRec;

			foreach ( InputInfoDataInner iid in infoData_ ) {
				if ( !iid.Visible ) continue;
				if ( iid.Align != align ) continue;

				// Example: a measured label of 90 px plus a 4 px gap gives 94; with a 24 px icon
				// the entry needs 118, so a 100 px slot grows to 118.
				int textSize = iconTextInterval_
					+ (int)Math.Ceiling(g.MeasureString(iid.Text, textFont_).Width);
				int width = Math.Max(infoSize, iid.Image[0].Width + textSize);
				rc.Width = width;

				drawAlign(g, rc, iid);

				rc.X = rc.Right + addInterval;
			}
		}

		/// <summary>
		/// Records the bounds first so hit testing follows the latest layout. It then draws the
		/// highlight, the icon and the label in that order.
		/// </summary>
		private void drawAlign(Graphics g, Rectangle rec, InputInfoDataInner iid)
		{
			iid.LastBounds = rec;

			// The highlight rectangle grows by hiliteMargin_ on each side. For example, Left and
			// Right of 3 add 6 to the width.
			Rectangle hiliteRect = rec;
			hiliteRect.X -= hiliteMargin_.Left;
			hiliteRect.Y -= hiliteMargin_.Top;
			hiliteRect.Width += hiliteMargin_.Horizontal;
			hiliteRect.Height += hiliteMargin_.Vertical;
			if ( iid.Hilite ) {
				GraphicsLib.DrawImage(g, hiliteRect, hiliteImage_);
			}

			// アイコン
			ImageElement ie;
			// The icon is chosen from Image[1] when highlighted and Image[0] otherwise. It is
			// left-aligned and vertically centered in the box.
			if ( iid.Hilite )
				ie = iid.Image[1];
			else
				ie = iid.Image[0];
			
			Rectangle irec = new Rectangle();
			irec.X = rec.X;
			irec.Y = rec.Y + (rec.Height - ie.Rect.Height) / 2;
			irec.Width = ie.Rect.Width;
			irec.Height = ie.Rect.Height;
			GraphicsLib.DrawImage(g, irec, ie);


			// The label takes what is left of the box after the icon and gap. It is drawn
			// middle-left, and only when a font has been loaded.
			rec.X += ie.Rect.Width + iconTextInterval_;
			rec.Width -= ie.Rect.Width + iconTextInterval_;

			// ラベル
			if ( textFont_ != null ) {
				g.DrawString(iid.Text, textFont_, textBrush_, rec, GraphicsLib.StringFormats.MiddleLeft);
			}
		}

		#endregion
	}
}
