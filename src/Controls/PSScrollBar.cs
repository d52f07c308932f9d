/*
 * Implements a scroll bar drawn from resource images, horizontal or vertical according to one
 * flag, with concrete horizontal and vertical subclasses. Along its main axis the track is split
 * into a page-back area, a thumb and a page-forward area. Mouse hit tests against that layout
 * choose between paging and thumb dragging, and a timer repeats paging while the button stays
 * down. Every value change goes through setValue, which clamps the value to
 * Minimum..Maximum-LargeChange and raises ValueChanged. Thumb size and position are recomputed
 * from the range on each layout query rather than stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// スクロールバーコントロールのベースクラス。
	/// </summary>
	[DefaultEvent("ValueChanged")]
	public class PSScrollBar : PSControl
	{
		/// <summary>
		/// スクロールバーの描画位置・処理対象
		/// </summary>
		private enum ScrollObjectType {
			None,
			SmallDown,	//小スクロールボタン下向き
			SmallUp,	//小スクロールボタン上向き
			LargeDown,	//大スクロールボタン下向き
			LargeUp,	//大スクロールボタン上向き
			NonScrollBar,//スクロールバー以外
			Value,		//現在位置変更バー
		}
		/// <summary>
		/// スクロールバーの状態
		/// </summary>
		private enum ScrollObjectState
		{
			Normal,
			Hilite,
			Press,
			Disabled,
		}
		/// <summary>
		/// スクロールバーの部分矩形
		/// 矩形が何であるかを識別するためにtypeを使う。
		/// </summary>
		private struct RectInfo
		{
			public ScrollObjectType Type;
			public Rectangle Rect;

			public RectInfo(ScrollObjectType type, Rectangle rect)
			{
				this.Type = type;
				this.Rect = rect;
			}
		}

		/// <summary>
		/// True for a vertical bar; every axis helper below then reads Y and height, otherwise X
		/// and width.
		/// </summary>
		private bool vert_;

		private int maxVal_;
		private int minVal_;
		private int value_;
		private int largeChange_ = 1;
		private int smallChange_ = 1;
		/// <summary>
		/// 値変更部分の最低寸法
		/// </summary>
		private int minValueBarSize_ = 16;
		/// <summary>
		/// Part pressed by the left button; it stays set until release or loss of capture and
		/// drives both the timer repeat and thumb dragging.
		/// </summary>
		private ScrollObjectType execMode_;
		private ScrollObjectType hiliteObj_;
		//スクロールを繰り返しているときのインターバルをスクロール中に変更して
		//スクロールの高速化のため
		private Timer scrollTimer_;
		private bool isFirstScrollTick_;
		private int firstScrollTick_ = 300;//最初のスクロール繰り返し時間(ms)
		private int normalScrollTick_ = 100;//2番目以降のスクロールの繰り返し時間(ms)
		/// <summary>
		/// Distance from the thumb's leading edge to the point where it was grabbed, so dragging
		/// keeps that point under the pointer.
		/// </summary>
		private int valueDragOffset_ = 0;
		
		private ImageElement barImg_;
		private ImageElement bkgndImg_;
		/// <summary>
		/// Inset of the thumb track inside the bar: the main-axis sides shorten the track and the
		/// cross-axis sides narrow the thumb.
		/// </summary>
		private Padding valueMargin_;

		/// <summary>
		/// 値が変わったときに発生するイベント
		/// </summary>
		public event EventHandler ValueChanged;

		protected PSScrollBar(bool vert)
		{
			this.DefaultResourceName = vert ? "VScrollBar" : "HScrollBar";

			this.SetControlOption(PSControlOption.NeedHilite, true);
			Selectable = false;
			vert_ = vert;
			// The timer starts disabled and is switched on by a left press in OnMouseDown.
			scrollTimer_ = new Timer();
			scrollTimer_.Tick += this.scrollTimer__Tick;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && scrollTimer_ != null) {
				scrollTimer_.Dispose();
				scrollTimer_ = null;
			}
			base.Dispose(disposing);
		}

		protected override void ResourceChanged(ResControl rc)
		{
			// Any exception while reading the resource is swallowed, so assignments after the
			// failing call are skipped and keep their earlier values.
			try {
				bkgndImg_ = rc.GetImage("bkgnd_nrm");
				barImg_ = rc.GetImage("bar_nrm");
				valueMargin_ = rc.Props.GetMargin("valueMargin");
				minValueBarSize_ = 16;
			}
			catch {}
		}
		
		/// <summary>
		/// Fills slots 0 to 3 with the normal, highlight, pressed and disabled images, the same
		/// order as ScrollObjectState; the array needs at least four elements.
		/// </summary>
		private void getImages(ImageElement[] imgs, ResControl rc)
		{
			imgs[0] = rc.GetImage("nrm");
			imgs[1] = rc.GetImage("hil");
			imgs[2] = rc.GetImage("prs");
			imgs[3] = rc.GetImage("dis");
		}

		#region プロパティ

		public int Minimum {
			get { return minVal_; }
			set {
				if (minVal_ != value) {
					minVal_ = value;
					// Raising the minimum above the current value goes through setValue, which
					// clamps and raises ValueChanged; otherwise only a repaint is needed.
					if (value_ < minVal_) { this.setValue(minVal_); }
					else { Refresh(); }
				}
			}
		}
		public int Maximum {
			get { return maxVal_; }
			set {
				if (maxVal_ != value) {
					maxVal_ = value;
					// Compares against the highest reachable value, Maximum minus LargeChange;
					// setValue then clamps, so Maximum 100, LargeChange 10 and value 95 end at 90.
					if (value_ > maxVal_ - LargeChange) { this.setValue(maxVal_); }
					else { Refresh(); }
				}
			}
		}
		/// <summary>
		/// 現在値を取得・設定します。
		/// </summary>
		public int Value
		{
			get { return value_; }
			set {
				this.setValue(value);
			}
		}
		public int SmallChange {
			get { return smallChange_; }
			set { smallChange_ = value; }
		}
		public int LargeChange {
			get { return largeChange_; }
			set {
				largeChange_ = value;
				// Re-clamps the current value, because a larger page lowers the highest reachable
				// value.
				this.setValue(this.Value);
				Refresh();
			}
		}
		#endregion

		#region マウス操作に関する処理
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left) {
				// Converts to the frozen coordinate space before hit testing, as every mouse path
				// here does.
				Point pos = this.ToFreezedPoint(e.Location);
				bool scrollMode = true;//スクロールモード(スクロールを繰り返す)
				int valueOffset = 0;	//値操作バーの場合のバー上つかみ位置
				execMode_ = this.getPosObject(pos, out valueOffset);//マウスの場所から動作を決める
				switch (execMode_) {
					// The first step happens at once on press; the timer only supplies the
					// repeats.
					case ScrollObjectType.SmallUp	: this.addValue(-this.SmallChange); break;
					case ScrollObjectType.SmallDown	: this.addValue(this.SmallChange); break;
					case ScrollObjectType.LargeUp	: this.addValue(-this.LargeChange); break;
					case ScrollObjectType.LargeDown	: this.addValue(this.LargeChange); break;
					// A thumb press keeps scrollMode true, so the timer also runs during a drag;
					// its tick has no paging case for Value.
					case ScrollObjectType.Value		: valueDragOffset_ = valueOffset; break;
					default : scrollMode = false; break;
				}
				if (scrollMode) {
					this.isFirstScrollTick_ = true;
					this.scrollTimer_.Interval = firstScrollTick_;
					this.scrollTimer_.Enabled = true;
				}
				// Capture is taken for any left press, even outside all parts, so moves and the
				// release still arrive here when the pointer leaves the bar.
				Capture = true;
			}
			base.OnMouseDown(e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			Point pos = this.ToFreezedPoint(e.Location);

			ScrollObjectType obj = getPosObject(pos);
			if (this.hiliteObj_ != obj) {
				this.hiliteObj_ = obj;
				Invalidate();
			}

			//値変更バーをドラッグ中のとき
			if (Capture && execMode_ == ScrollObjectType.Value) {
				int size = this.scrollAreaSize();

				int valueSize = this.valueSize();
				// Thumb leading edge in track coordinates: pointer position minus the grab offset
				// minus the leading margin.
				int newBarTop = this.dirPos(pos) - valueDragOffset_ - this.directionOffset();//新しいつかみ位置バー位置取得
				//つかみ部分の長さがバー部分の最低を下回っているときはバーのドラッグ操作を可能にすると
				//右の長さがバー長でなく最低バー長なのでバー長を超えて移動できてしまうので不可にしてる。
				if (valueSize > minValueBarSize_) {
					int val = 0;
					if (size > valueSize && this.Maximum - Minimum - LargeChange >= 0) {
						if (size > valueSize) {
							int socketLen = (this.Maximum - Minimum - LargeChange);
							if (socketLen != 0 && size != valueSize) {
								// Half the pixels per value step, in integer division, added
								// before dividing so the position rounds to the nearest value
								// instead of truncating toward Minimum.
								int valueLenHalf = (size - valueSize);
								if (socketLen != 0) { valueLenHalf /= socketLen; }
								valueLenHalf /= 2;
								valueLenHalf = Math.Max(0, valueLenHalf);
								
								// With Minimum 0, Maximum 110, LargeChange 10 and a 240-pixel
								// track, the thumb is 36 pixels, the travel 204, the half step
								// (204/100)/2 = 1, and a thumb edge at 49 gives 100*50/204 = 24.
								val = this.Minimum +
									((this.Maximum - this.Minimum - LargeChange) * (newBarTop + valueLenHalf)) / (size - valueSize);
							}
						}
					}
					// Clamped to Minimum..Maximum here and to Maximum-LargeChange inside setValue;
					// when the range is smaller than a page, val stays 0 and is raised to Minimum.
					val = Math.Max(this.Minimum, Math.Min(val, this.Maximum));
					this.setValue(val);
				}
			}

			base.OnMouseMove(e);
		}
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			//ハイライト解除
			if (this.hiliteObj_ != ScrollObjectType.None) {
				this.hiliteObj_ = ScrollObjectType.None;
				Refresh();
			}
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Releasing any button ends repeat and drag and repaints so the pressed look clears.
			this.scrollTimer_.Enabled = false;
			this.execMode_ = ScrollObjectType.None;
			Refresh();
			base.OnMouseUp(e);
		}
		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			// Losing capture ends repeat and drag in the same way as a release.
			this.execMode_ = ScrollObjectType.None;
			this.scrollTimer_.Enabled = false;
			Refresh();
			base.OnMouseCaptureChanged(e);
		}
		private void scrollTimer__Tick(object sender, EventArgs e)
		{
			//大スクロールで押し下げ中のモードのとき
			//マウスがスクロールバー上であり、スクロールによって前回のマウス位置を超える
			//マウスがスクロールバーバーのバーの外にあり、スクロールバー矢印動作で前回のマウス位置を超える
			//ときはスクロールを終了する
			if (execMode_ == ScrollObjectType.LargeUp || execMode_ == ScrollObjectType.LargeDown) {
				// Paging stops once the thumb reaches the pointer: backward when the thumb's
				// leading edge is at or before it, forward when its trailing edge is past it.
				Rectangle rec = this.getObjectRectangle(ScrollObjectType.Value);
				Point pos = this.ToFreezedPoint(this.PointToClient(Cursor.Position));
				int cur = this.dirPos(pos) - this.directionOffset();
				if (this.execMode_ == ScrollObjectType.LargeUp) {
					// Returning leaves the timer running, so paging resumes if the pointer moves
					// beyond the thumb again.
					if (this.dirPos(rec) <= cur) { return; }
				}
				else {
					if (this.dirPos(rec) + this.dirSize(rec) > cur) { return; }
				}
			}
			//上の条件で継続する場合はスクロール
			switch (this.execMode_) {
				case ScrollObjectType.SmallUp	: this.addValue(-SmallChange); break;
				case ScrollObjectType.SmallDown	: this.addValue(SmallChange); break;
				case ScrollObjectType.LargeUp	: this.addValue(-LargeChange); break;
				case ScrollObjectType.LargeDown	: this.addValue(LargeChange); break;
			}
			// After the first repeat, the interval switches from firstScrollTick_ to
			// normalScrollTick_.
			if (this.isFirstScrollTick_) {
				this.scrollTimer_.Interval = this.normalScrollTick_;
			}
		}
		#endregion

		//オブジェクトの状態を取得する
		private ScrollObjectState getObjectState(ScrollObjectType obj)
		{
			// Disabled wins over pressed, pressed wins over highlight, and highlight applies only
			// while isObjectEnable allows the part.
			if (!Enabled) { return ScrollObjectState.Disabled; }
			if (execMode_ == obj) { return ScrollObjectState.Press; }
			if (hiliteObj_ == obj && isObjectEnable(obj)) { return ScrollObjectState.Hilite; }
			return ScrollObjectState.Normal;
		}
		/// <summary>
		/// 指定したオブジェクトが利用可能な状態であるかを判断する
		/// これは描画方法に関わる
		/// </summary>
		private bool isObjectEnable(ScrollObjectType obj)
		{
			switch (obj) {
				case ScrollObjectType.SmallUp :
				// Back parts are usable above Minimum, forward parts below Maximum, and the thumb
				// when either condition holds.
				case ScrollObjectType.LargeUp : return this.Value > this.Minimum;
				case ScrollObjectType.SmallDown :
				case ScrollObjectType.LargeDown : return this.Value < this.Maximum;
				case ScrollObjectType.Value : return this.Minimum < this.Value || this.Value < this.Maximum;
			}
			return false;
		}

		private ScrollObjectType getPosObject(Point pos)
		{
			int p = 0;
			return this.getPosObject(pos, out p);
		}
		//バーのどの部分にポインタがあるか調べる
		//hit:スクロールバー情報格納配列とポインタの位置から操作モードを取得する
		private ScrollObjectType getPosObject(Point pos, out int valueOfs)
		{
			// Only the main-axis coordinate is tested, so a point anywhere across the bar's width
			// still hits a part.
			int p = this.vert_ ? pos.Y : pos.X;

			RectInfo[] ris = this.getObjectRectangles();
			valueOfs = 0;
			foreach (var v in ris) {
				if (vert_) {//縦バーのとき
					// Parts are half-open, with the start inclusive and the end exclusive, so a
					// point on a shared boundary belongs to the later part.
					if (v.Rect.Top > p || p >= v.Rect.Bottom) {
						continue;
					}
					else {
						valueOfs = p - v.Rect.Top;
						return v.Type;
					}
				}
				else {//横バーのとき
					if (v.Rect.Left > p || p >= v.Rect.Right) {
						continue;
					}
					else {
						valueOfs = p - v.Rect.Left;
						return v.Type;
					}
				}
			}
			// Reached when the point lies before zero or beyond the bar's length.
			return ScrollObjectType.None;
		}
		//描画に使用する矩形を特定の値変更オブジェクトの矩形情報から取得する
		private Rectangle getObjectRectangle(ScrollObjectType type)
		{
			// Returns the first rectangle of that type, or Rectangle.Empty when the layout has
			// none.
			foreach (var v in this.getObjectRectangles()) {
				if (v.Type == type) { return v.Rect; }
			}
			return Rectangle.Empty;
		}
		private RectInfo[] getObjectRectangles()
		{
			// Layout starts at the origin with the full BaseBounds size, so every part spans the
			// whole cross axis.
			Rectangle r = new Rectangle(Point.Empty, this.BaseBounds.Size);

			int valueSize = this.valueSize();
			int valuePos = this.valueTopPos();

			List<RectInfo> ris = new List<RectInfo>();
			if (vert_) {
				//上矢印入れ
				r.Height = valuePos;
				// Parts are laid end to end: on a 100-pixel bar with thumb offset 30 and thumb
				// length 20, back paging covers 0-30, the thumb 30-50 and forward paging 50-100.
				ris.Add(new RectInfo(ScrollObjectType.LargeUp, r));
				this.setRectToNext(ref r);
				//バー入れ
				r.Height = valueSize;
				ris.Add(new RectInfo(ScrollObjectType.Value, r));
				this.setRectToNext(ref r);
				//下矢印入れ
				r.Height = BaseBounds.Height - r.Top;
				ris.Add(new RectInfo(ScrollObjectType.LargeDown, r));
				this.setRectToNext(ref r);
			}
			else {
				//上矢印入れ
				r.Width = valuePos;
				ris.Add(new RectInfo(ScrollObjectType.LargeUp, r));
				this.setRectToNext(ref r);
				//バー入れ
				r.Width = valueSize;
				ris.Add(new RectInfo(ScrollObjectType.Value, r));
				this.setRectToNext(ref r);
				//下矢印入れ
				r.Width = this.BaseBounds.Width - r.Left;
				ris.Add(new RectInfo(ScrollObjectType.LargeDown, r));
				this.setRectToNext(ref r);
			}
			return ris.ToArray();
		}

		/// <summary>
		/// 矩形の方向インデックスの長さを返す。縦バー→矩形の高さ，横バー→矩形の横幅
		/// </summary>
		private int dirSize(Rectangle r)
		{
			return this.vert_ ? r.Height : r.Width;
		}
		/// <summary>
		/// 矩形の方向インデックスの座標を返す。縦バー→矩形のY座標，横バー→矩形のX座標
		/// </summary>
		private int dirPos(Rectangle r)
		{
			return this.vert_ ? r.Y : r.X;
		}
		/// <summary>
		/// 点の方向インデックスの座標を返す。縦バー→Y座標，横バー→X座標
		/// </summary>
		private int dirPos(Point p)
		{
			return this.vert_ ? p.Y : p.X;
		}
		/// <summary>
		/// 矩形の方向インデックス上の終端座標を矩形の次座標にする
		/// 縦バー→矩形のY座標を矩形の下の辺の座標にする
		/// 横バー→矩形のX座標を矩形の右の辺の座標にする
		/// </summary>
		private void setRectToNext(ref Rectangle r)
		{
			if (this.vert_) { r.Y = r.Bottom; }
			else { r.X = r.Right; }
		}
		/// <summary>
		/// 矩形の方向インデックスのサイズに矩形のサイズを再設定する
		/// 縦バー→矩形のサイズ高さ　 横バー→矩形の横幅
		/// </summary>
		private void setRectDirSize(ref Rectangle r, int sz)
		{
			if (this.vert_) { r.Height = sz; }
			else { r.Width = sz; }
		}
		/// <summary>
		/// 値に値を加算する
		/// </summary>
		private void addValue(int add)
		{
			// Clamps to Minimum..Maximum first; setValue then lowers the upper bound to
			// Maximum-LargeChange.
			setValue(Math.Max(Minimum, Math.Min(Value + add, Maximum)));
		}
		/// <summary>
		/// 値を設定し、値が変更されるのであればイベントを発生させる
		/// </summary>
		private void setValue(int v)
		{
			// The outer Max lets Minimum win when Maximum-LargeChange is below it; with Minimum 0,
			// Maximum 100 and LargeChange 10, 95 becomes 90 and -5 becomes 0.
			v = Math.Max(Minimum, Math.Min(v, this.Maximum - LargeChange));
			if (this.value_ != v) {
				this.value_ = v;
				// ValueChanged fires only on an actual change, and before the repaint.
				if (ValueChanged != null) { ValueChanged(this, EventArgs.Empty); }
				Refresh();
			}
		}
		/// <summary>
		/// 値操作バーの描画すべき矩形を取得する
		/// </summary>
		private Rectangle valueBounds()
		{
			Rectangle r = this.BaseBounds;
			int barSize = this.valueSize();
			int barPos = this.valueTopPos();
			if (vert_) {
				// The thumb is inset by the cross-axis margins; its main-axis position already
				// includes the leading margin from valueTopPos.
				return new Rectangle(valueMargin_.Left, barPos, r.Width - valueMargin_.Horizontal, barSize);
			}
			else {
				return new Rectangle(barPos, valueMargin_.Top, barSize, r.Height - valueMargin_.Vertical);
			}
		}
		//指定した値だけスクロールしたときに発生する、valueBoundsのTop位置を取得する
		private int valueTopPos()
		{
			// There is no travel when the range fits in one page or the thumb fills the track.
			if (this.Maximum - this.Minimum <= this.LargeChange) { return 0; }
			int tSize = this.scrollAreaSize();
			int barSize = this.valueSize();
			if (barSize >= tSize) { return 0; }
			if (Maximum - Minimum - LargeChange < 0) { return 0; }
			int val = Math.Min(this.Value, this.Maximum - this.LargeChange);
			// Maps Minimum..Maximum-LargeChange linearly onto the travel; with travel 204, Minimum
			// 0, Maximum 110, LargeChange 10 and value 50, the edge is 204*50/100 = 102 past the
			// leading margin.
			return (vert_ ? valueMargin_.Top : valueMargin_.Left) + ((tSize - barSize) * (val - this.Minimum) / ((this.Maximum - this.Minimum) - this.LargeChange));
		}
		//スクロール時に移動する部分の長さを返す
		//スクロール操作部分そのものの長さ - つまみ部分の長さ
		private int valueSize()
		{
			int tLen = this.scrollAreaSize();
			// The thumb fills the track when one page covers the range or the track is no longer
			// than the minimum thumb.
			if (Maximum - Minimum <= LargeChange) { return tLen; }
			if (tLen <= minValueBarSize_) { return tLen; }
			// Minimum length plus the page's share of the remainder: a 240-pixel track, range 110
			// and page 10 give 16 + 224*10/110 = 36.
			return minValueBarSize_ + (tLen - minValueBarSize_) * this.LargeChange / (Maximum - Minimum);
		}
		//バーが動作可能な割合
		private int scrollAreaSize()
		{
			// Track length is the bar's main-axis length minus both main-axis margins.
			return this.directionSize() - (vert_ ? valueMargin_.Vertical : valueMargin_.Horizontal);
		}
		private int directionOffset()
		{
			return this.vert_ ? valueMargin_.Top : valueMargin_.Left;
		}
		private int directionSize()
		{
			return this.vert_ ? this.BaseBounds.Height : this.BaseBounds.Width;
		}
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Layout is derived from BaseBounds on demand, so a repaint is all a resize needs.
			Refresh();
		}
		protected override void OnPaintDesignModeImage(Graphics g, Rectangle rec)
		{
			Rectangle r = rec;
			g.FillRectangle(Brushes.Gray, r);
			// Shrinks by one pixel because DrawRectangle outlines one pixel beyond the given width
			// and height.
			r.Width -= 1;
			r.Height -= 1;
			g.DrawRectangle(Pens.Black, r);
			r = this.valueBounds();
			g.FillRectangle(Brushes.White, r);
			r.Width -= 1;
			r.Height -= 1;
			g.DrawRectangle(Pens.Black, r);
		}

		/// <summary>
		/// Draws the background over the whole area first, then the thumb on top of it at
		/// valueBounds.
		/// </summary>
		protected override void OnPaintFullImage(Graphics g, Rectangle rec)
		{
			//背景
			GraphicsLib.DrawImage(g, rec, bkgndImg_);
			//バー
			GraphicsLib.DrawImage(g, this.valueBounds(), barImg_);
		}
	}
	/// <summary>
	/// Horizontal bar with a default size of 100 by 20.
	/// </summary>
	public class PSHScrollBar : PSScrollBar
	{
		public PSHScrollBar()
			: base(false)
		{
			this.Size = new Size(100, 20);
		}
	}
	/// <summary>
	/// Vertical bar with a default size of 20 by 100.
	/// </summary>
	public class PSVScrollBar : PSScrollBar
	{
		public PSVScrollBar()
			: base(true)
		{
			this.Size = new Size(20, 100);
		}
	}
}
