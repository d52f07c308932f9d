/*
 * Base class for resource-skinned WinForms controls that can be "frozen": scaled from a base
 * layout by a size ratio while drawing at base resolution. Freeze records base bounds and a base
 * font size, then freezes each freezable child with the same ratio and registers it with a
 * FreezeLayoutEngine that repositions children on resize. Painting goes through onPaintFace, which
 * renders into an off-screen full image at base size, scales it into a client-sized over image,
 * and copies that to the screen. Subclasses supply their skin by overriding ResourceChanged and
 * their drawing by overriding OnPaintFullImage and OnPaintOverImage.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.ComponentModel;

using daldenia;
using daldenia.PSResourceLib;
using daldenia.PSResourceLib.Drawing;
using daldenia.PSResourceLib.Controls;
using daldenia.PSResourceLib.Controls.Design;

namespace daldenia.PSResourceLib.Controls {
	/// <summary>
	/// 各コントロールの基底となるクラス
	/// </summary>
	public class PSControl : Control, IPSControl, IPSFreezableObject, IPSFreezableContainer {
		#region public
		/// <summary>
		/// Color.FromArgb(int) reads the value as ARGB, so the alpha byte here is zero; filled with
		/// SourceCopy this clears full-image pixels to transparent before each repaint.
		/// </summary>
		static Brush alphaBrush_ = new SolidBrush(Color.FromArgb(0xFFFFFF));
		static Brush blackBrush_ = Brushes.Black;

		/// <summary>
		/// Opaque and AllPaintingInWmPaint leave background erasing to this class, which paints the
		/// background itself in OnPaintBackground or into the over image.
		/// </summary>
		protected PSControl() {
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
			SetStyle(ControlStyles.Opaque, true);
		}

		#region Common property
		ResControl resCtrl_;
		string resName_ = string.Empty;
		/// <summary>
		/// Freeze painting is the only option set by default; subclasses add others with
		/// SetControlOption, usually in their constructors.
		/// </summary>
		PSControlOption ctrlOption_ = PSControlOption.FreezePainting;
		PSFont psFont_;

		protected override CreateParams CreateParams {
			get {
				CreateParams cp = base.CreateParams;
				// CS_VREDRAW | CS_HREDRAW
				cp.ClassStyle |= 0x3;
				return cp;
			}
		}

		FreezeLayoutEngine freezeLayout_;


		/// <summary>
		///  デザイナー用に非表示に設定
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public override AnchorStyles Anchor {
			get;
			set;
		} = AnchorStyles.Top | AnchorStyles.Left;

		/// <summary>
		///  デザイナー用に非表示に設定
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public override bool AutoSize {
			get;
			set;
		}

		protected string DefaultResourceName {
			get;
			set;
		}

		#endregion

		#region Win32 method

		/// <summary>
		/// Resolves a pending ResourceName before the base raises its create logic, so subclasses
		/// see their resource from the first paint.
		/// </summary>
		protected override void OnCreateControl() {
			checkResourceAttached();
			base.OnCreateControl();
		}

		protected override void OnHandleDestroyed(EventArgs e) {
			base.OnHandleDestroyed(e);
		}
		#endregion

		/// <summary>
		/// Each Graphics is disposed before the bitmap it was created from.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				PSTools.SafeDispose(ref fullGraphics_);
				PSTools.SafeDispose(ref overGraphics_);
				PSTools.SafeDispose(ref fullImage_);
				PSTools.SafeDispose(ref overImage_);
				PSTools.SafeDispose(ref psFont_);
				PSTools.SafeDispose(ref tooltip_);
			}
			base.Dispose(disposing);
		}

		#region Tooltip

		[Browsable(true)]
		public override string Text {
			get { return base.Text; }
			set { base.Text = value; }
		}

		ToolTip tooltip_;

		[Browsable(false)]
		[DefaultValue("")]
		protected string ToolTipText {
			// An empty string, not null, is returned while no tooltip exists.
			get {
				if (tooltip_ == null) return "";
				else return tooltip_.GetToolTip(this);
			}
			// An empty value disposes the tooltip; a non-empty one creates it on first use and
			// reuses it afterwards.
			set {
				if (string.IsNullOrEmpty(value)) {
					if (tooltip_ != null) {
						tooltip_.Dispose();
						tooltip_ = null;
					}
				} else {
					if (tooltip_ == null) {
						createToolTip();
					}
					tooltip_.SetToolTip(this, value);
				}
			}
		}


		void createToolTip() {
			if (tooltip_ == null) tooltip_ = new ToolTip();
		}
		#endregion

		[Editor(typeof(PSFontEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(null)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		virtual new public PSFont Font {
			get {
				if (psFont_ != null) return psFont_;
				else return null;
			}
			// The cached sized font is dropped so SizedFont rebuilds it from the new font on next
			// access.
			set {
				psFont_ = value;
				PSTools.SafeDispose(ref sizedFont_);
				OnFontChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Found by name by the designer; the font is written out only when one is set.
		/// </summary>
		private bool ShouldSerializeFont() {
			return psFont_ != null;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public bool Selectable {
			// Backed by the Selectable control style, which the mouse-down and focus handlers
			// below also check.
			get { return GetStyle(ControlStyles.Selectable); }
			set { SetStyle(ControlStyles.Selectable, value); }
		}
		#endregion

		#region Addtional property/method

		/// <summary>
		/// Designerで使用
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue("")]
		public string ResourceName {
			get { return resName_; }
			set {
				// Before creation with no resource attached, and in design mode, only the name is
				// stored; checkResourceAttached resolves it later. Otherwise the name is resolved
				// at once, an unknown name throws ArgumentException, and a null or empty name is
				// ignored.
				if (resName_ != value) {
					if (PSDebug.IsDesignMode || (!Created && resCtrl_ == null)) {
						resName_ = (value == null ? string.Empty : value);
					} else {
						if (!string.IsNullOrEmpty(value)) {
							var rc = PSResource.Instance.GetControl(value);
							if (rc == null) throw new System.ArgumentException("PSControl.ResourceName : GetControl is null");
							resName_ = value;
							Resource = rc;
						}
					}
				}
			}
		}

		/// <summary>
		///  リソース
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)
		]
		public ResControl Resource {
			get {
				checkResourceAttached();
				return resCtrl_;
			}
			// A null value or the same resource is ignored; otherwise the name follows the
			// resource's ID, subclasses reload their skin in ResourceChanged, and a created
			// control repaints.
			set {
				if (value != null && resCtrl_ != value) {
					resName_ = value.ID;
					resCtrl_ = value;
					ResourceChanged(resCtrl_);
					if(Created)
						Invalidate();
				}
			}
		}

		/// <summary>
		/// Runs from OnCreateControl and from every Resource read; it does nothing until PSResource
		/// is initialized or once a resource is attached. An empty ResourceName falls back to
		/// DefaultResourceName, and a name that does not resolve throws ArgumentException.
		/// </summary>
		void checkResourceAttached() {
			if (resCtrl_ == null && PSResource.Initialized) {
				if (string.IsNullOrEmpty(ResourceName) && !string.IsNullOrEmpty(DefaultResourceName)) ResourceName = DefaultResourceName;
				if (!string.IsNullOrEmpty(ResourceName)) {
					Resource = PSResource.Instance.GetControl(ResourceName);
					if (resCtrl_ == null) throw new System.ArgumentException();
				}
			}
		}

		/// <summary>
		/// 左上端の絶対座標を示す
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Point AbsLocation {
			// Sums Location up the parent chain, including the top-level form's own Location; for
			// example a control at (10,5) in a panel at (20,30) on a form at (100,100) gives
			// (130,135).
			get {
				Point p = new Point(0, 0);
				Control c = this;
				while (c != null) {
					p += new Size(c.Location);
					c = c.Parent;
				}
				return p;
			}
			set {
				// AbsLocation minus Location is the ancestors' summed offset, so subtracting it
				// from the target converts the absolute point back to a parent-relative Location.
				Location = value - ((Size)AbsLocation - (Size)Location);
			}
		}

		///<summary>
		/// リソースを変更
		///</summary>
		protected virtual void ResourceChanged(ResControl rc) {}
		#endregion

		#region Size ratio
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float SizeRatio {
			get { return sizeRatio_; }
			// Changing the ratio drops the cached sized font and notifies subclasses through
			// OnSizeRatioChanged.
			set {
				if (sizeRatio_ != value) {
					sizeRatio_ = value;
					//need to recalc sized font
					if (sizedFont_ != null) {
						sizedFont_.Dispose();
						sizedFont_ = null;
					}
					OnSizeRatioChanged();
				}
			}
		}
		float sizeRatio_ = 1f;

		#endregion

		#region Freeze

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Freezed {
			get;
			private set;
		}
		/// <summary>
		/// Shared by all instances and measured once, from the first control that freezes with a
		/// point-sized font.
		/// </summary>
		static float displayDpi_ = 0.0f;
		/// <summary>
		/// Has effect only on the first call. Bounds are taken as the already-scaled size; for
		/// example Bounds 200x100 with ratio 2 give base bounds 100x50.
		/// </summary>
		public void Freeze(float sizeRatio) {
			if (!Freezed) {
				Freezed = true;
				SizeRatio = sizeRatio;
				baseBounds_ = Bounds.Multiply(1 / sizeRatio);
				//need calc base font size
				if (Font != null) {
					if (Font.Unit == GraphicsUnit.Point) {
						if(displayDpi_ == 0.0f)
						using (Graphics g = CreateGraphics()) {
							displayDpi_ = g.DpiX;
						}
						// Point sizes are converted to a 96-dpi basis and divided by the ratio;
						// for example 12pt at 120 dpi with ratio 2 gives 12 * 0.8 / 2 = 4.8.
						baseFontSize_ = Font.Size * (96f / displayDpi_) / sizeRatio;
					} else {
						baseFontSize_ = Font.Size / sizeRatio;
					}
					// Replacing Font goes through its setter, which also drops the cached sized
					// font.
					Font = new PSFont(Font, baseFontSize_);
				}
				// Direct-drawing controls paint straight into the over image and need no full
				// image.
				if (!DirectDrawing) {
					createFullImage(baseBounds_.Width, baseBounds_.Height);
				}
				OnFreezeBounds();
				// Each freezable child is frozen with this control's ratio unless already frozen,
				// then registered with a layout engine created on first need.
				foreach (Control c in Controls) {
					if (c is IPSFreezableObject) {
						if (freezeLayout_ == null) {
							freezeLayout_ = new FreezeLayoutEngine(this, true);
							freezeLayout_.SizeRatio = SizeRatio;
						}
						var fo = c as IPSFreezableObject; 
						if (!fo.Freezed) fo.Freeze(freezeLayout_.SizeRatio);
						freezeLayout_.AddFreezedObject(fo);
					}

				}
			}
		}

		protected virtual void OnSizeRatioChanged() {}
		protected virtual void OnFreezeBounds() {}

		protected virtual void OnBaseBoundsChanged() {}



		/// <summary>
		/// 子コントロールの位置の相対オフセット
		/// </summary>
		public Size RatioOffset {
			// Always empty here, so SetSizedBounds on a child of this class applies no offset.
			get {
				return Size.Empty;
			}
		}

		/// <summary>
		/// The parent's RatioOffset is removed before converting to base coordinates and restored
		/// afterwards; with zero offset and ratio 2, r = (40,20,200,100) gives BaseBounds
		/// (20,10,100,50) and Bounds stays r.
		/// </summary>
		public void SetSizedBounds(Rectangle r) {
			Size offset = Size.Empty;
			if (Parent is IPSFreezableContainer) {
				offset = ((IPSFreezableContainer)Parent).RatioOffset;
			}
			r.Location -= offset;
			BaseBounds = r.Multiply(1 / SizeRatio);
			r.Location += offset;
			Bounds = r;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Rectangle BaseBounds {
			// Unfrozen controls report their live Bounds; frozen ones report the bounds recorded
			// at Freeze or set later.
			get {
				if (!Freezed) return Bounds;
				else return baseBounds_;
			}
			// While unfrozen the new value is also applied as Bounds; the full image is
			// reallocated at the new base size unless drawing is direct.
			set {
				if (baseBounds_ != value) {
					baseBounds_ = value;
					if (!Freezed) {
						Bounds = baseBounds_;
					}
					if (!DirectDrawing) {
						createFullImage(baseBounds_.Width, baseBounds_.Height);
					}
					OnBaseBoundsChanged();
				}
			}
		}
		Rectangle baseBounds_;
		/// <summary>
		/// 凍結前のClientRectangle
		/// 未凍結の場合は現在のClientRectangle
		/// </summary>
		[Browsable(false)]
		public Rectangle BaseClientRectangle {
			get {
				// Same size as the base bounds but placed at the origin, as client coordinates
				// are.
				if (Freezed) return new Rectangle {
					Width = baseBounds_.Width,
					Height = baseBounds_.Height,
				}; else return ClientRectangle;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float BaseFontSize {
			// Unfrozen controls report the current font size, or 10 when there is no font.
			get {
				if (Freezed) return baseFontSize_;
				else if (Font != null) return Font.Size;
				else return 10F;
			}
			set {
				if (baseFontSize_ != value) {
					baseFontSize_ = value;
					if (Font != null) {
						Font = new PSFont(Font, baseFontSize_);
					}
				}
			}

		}
		float baseFontSize_;

		/// <summary>
		/// Unfrozen, the given font is returned as is; frozen, a new font is built at size times
		/// SizeRatio, for example 5 with ratio 2 gives 10.
		/// </summary>
		public PSFont CreateSizedFont(PSFont baseFont) {
			if (!Freezed) return baseFont;
			else return new PSFont(baseFont, baseFont.Size * SizeRatio);
		}
		
		PSFont sizedFont_;
		/// <summary>
		/// 凍結後面サイズに合わせたフォント
		/// </summary>
		public PSFont SizedFont {
			get {
				if (!Freezed) return Font;
				else {
					if (sizedFont_ == null) {
						// Built lazily from baseFontSize_ and dropped by SizeRatio and Font when the
						// ratio or the font changes; stays null while Font is null.
						if (Font != null) sizedFont_ = new PSFont(Font, baseFontSize_ * SizeRatio);
					}
					return sizedFont_;
				}
			}
		}
		#region utilitiy method for FreezePaint
		/// <summary>
		/// Divides by SizeRatio and truncates toward zero; with ratio 1.5, (100,7) becomes (66,4).
		/// </summary>
		public Point ToFreezedPoint(Point p) {
			if (!Freezed) return p;
			else {
				float ratio = 1 / SizeRatio;
				return new Point((int)(p.X * ratio), (int)(p.Y * ratio));
			}
		}
		public Size ToFreezedSize(Size sz) {
			if (!Freezed) return sz;
			else {
				float ratio = 1 / SizeRatio;
				return new Size((int)(sz.Width * ratio), (int)(sz.Height * ratio));
			}
		}
		public Rectangle ToFreezedRectangle(Rectangle rec) {
			if (!Freezed) return rec;
			else {
				float ratio = 1 / SizeRatio;
				return new Rectangle((int)(rec.X * ratio), (int)(rec.Y * ratio), (int)(rec.Width * ratio), (int)(rec.Height * ratio));
			}
		}
		#endregion
		#endregion

		#region Layout

		/// <summary>
		/// Outside design mode a removed freezable child is also taken out of the layout engine, so
		/// later resizes no longer move it.
		/// </summary>
		protected override void OnControlRemoved(ControlEventArgs e) {
			base.OnControlRemoved(e);

			// remove from list of freezed children
			if (!PSDebug.IsDesignMode && e.Control is IPSFreezableObject) {
				RemoveFreezedObject(e.Control as IPSFreezableObject);
			}
		}

		// 凍結したオブジェクト用
		protected void AddFreezedObject(IPSFreezableObject freezeObj) {
			// The layout engine is created on first use with the current SizeRatio, as in Freeze.
			if (freezeObj == null) throw new ArgumentNullException();
			if (freezeLayout_ == null) {
				freezeLayout_ = new FreezeLayoutEngine(this, true);
				freezeLayout_.SizeRatio = SizeRatio;
			}
			freezeLayout_.AddFreezedObject(freezeObj);
		}
		protected void RemoveFreezedObject(IPSFreezableObject freezeObj) {
			if (freezeLayout_ != null) freezeLayout_.RemoveFreezedObject(freezeObj);
		}
		/// <summary>
		/// Relays frozen children on each resize instead of running the base resize handling.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			LayoutSubObjects();
		}
		
		/// <summary>
		/// Does nothing in design mode or before any frozen child is registered; the
		/// WindowUpdateLock is scoped by using, so it is released even if the layout throws.
		/// </summary>
		protected void LayoutSubObjects() {
			// Bounds更新
			if (!PSDebug.IsDesignMode) {
				if (freezeLayout_ != null) {
					using(new WindowUpdateLock(this))
						freezeLayout_.OnResize(SizeRatio);
				}
			}
		}
		#endregion

		#region Image
		#region Image Processing option
		public void AttachResource(ResControl rc) {
			Resource = rc;
		}

		protected bool SupportFreezePainting {
			get { return GetControlOption(PSControlOption.FreezePainting); }
		}
		protected bool OpaqueFullImage {
			get { return GetControlOption(PSControlOption.OpaqueFullImage); }
		}
		protected bool DirectDrawing {
			get { return GetControlOption(PSControlOption.DirectDrawing); }
		}
		protected bool NeedHilite {
			get { return GetControlOption(PSControlOption.NeedHilite); }
		}
		protected bool NoBackground {
			get { return GetControlOption(PSControlOption.NoBackground); }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ParentPainting {
			get { return GetControlOption(PSControlOption.ParentPainting); }
			set { SetControlOption(PSControlOption.ParentPainting, value); }
		}
		/// <summary>
		/// True when any bit of the given flag is set in the option mask.
		/// </summary>
		protected bool GetControlOption(PSControlOption flag) {
			return (ctrlOption_ & flag) != PSControlOption.None;
		}
		protected void SetControlOption(PSControlOption flag, bool bl) {
			if (bl) ctrlOption_ |= flag;
			else ctrlOption_ &= ~flag;
		}
		#endregion
		#region Hilite
		protected bool Hilite {
			get;
			set;
		}
		/// <summary>
		/// Hilite is tracked for every control, but only controls with NeedHilite repaint to show
		/// it.
		/// </summary>
		protected override void OnMouseEnter(EventArgs e) {
			base.OnMouseEnter(e);
			Hilite = true;
			if (NeedHilite) Invalidate();
		}
		protected override void OnMouseLeave(EventArgs e) {
			base.OnMouseLeave(e);
			Hilite = false;
			if (NeedHilite) Invalidate();
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown(e);
			// Only a left click on a Selectable control takes focus; focus changes then repaint so
			// the focused look can be drawn.
			if (e.Button == MouseButtons.Left && Selectable)
				Focus();
		}
		protected override void OnGotFocus(EventArgs e) {
			base.OnGotFocus(e);
			if (Selectable) Invalidate();
		}
		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			if (Selectable) Invalidate();
		}
		#endregion


		/// <summary>
		/// A parent-painted control only invalidates, which OnInvalidated forwards to the parent,
		/// instead of painting synchronously.
		/// </summary>
		public new void Refresh() {
			if (ParentPainting) Invalidate();
			else base.Refresh();
		}

		protected override void OnInvalidated(InvalidateEventArgs e) {
			base.OnInvalidated(e);
			// A parent-painted control redraws through its parent; WndProc validates its own
			// WM_PAINT so the control never paints itself.
			// Mono's Invalidate(true) invalidates each child again, which would come back here.
			if (Created && ParentPainting && !invalidatingParent_) {
				invalidatingParent_ = true;
				Parent.Invalidate(true);
				invalidatingParent_ = false;
			}
		}
		/// <summary>
		/// Guards the parent invalidation in OnInvalidated against re-entry while it is in
		/// progress.
		/// </summary>
		private bool invalidatingParent_;

		/// <summary>
		/// ValidateRect marks the client area valid, so Windows stops sending WM_PAINT for it and
		/// the control's own paint pipeline is skipped.
		/// </summary>
		protected override void WndProc(ref Message m) {
			if (!PSDebug.IsDesignMode && ParentPainting && m.Msg == WinAPI.WM_PAINT) {
				var r = WinAPI.RECT.FromRectangle(ClientRectangle);
				// Where nothing is validated (no user32) the default procedure ends the paint.
				if (!WinAPI.ValidateRect(Handle, ref r)) base.WndProc(ref m);
			} else {
				base.WndProc(ref m);
			}
		}

		/// <summary>
		/// In freeze painting mode nothing is drawn here, because onPaintFace paints the background
		/// into the over image.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e) {
			if (PSDebug.IsDesignMode) {
				base.OnPaintBackground(e);
			} else if (!SupportFreezePainting) {
				GraphicsLib.PaintBackground(e.Graphics, this);
			}
		}
		/// <summary>
		/// OnPaint and ForceRedraw both hold paintLock_, so a forced redraw and a normal paint
		/// never run onPaintFace at the same time.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			lock (paintLock_) {
				OnPaintFace(e.Graphics);
			}
		}

		/// <summary>
		/// Paints immediately through a new Graphics, outside any WM_PAINT cycle.
		/// </summary>
		protected void ForceRedraw() {
			lock (paintLock_) {
				using (Graphics g = CreateGraphics()) {
					OnPaintFace(g);
				}
			}
		}

		/// <summary>
		/// 基本的なPaint処理
		/// <see cref="OnPaintDesignModeImage"/>はOnPaintのエラー検出に影響を及ぼしてしまうので
		/// 別関数に
		/// </summary>
		public virtual void OnPaintFace(Graphics g) {
			// Exceptions are logged and swallowed, so a failing subclass paint does not propagate
			// out of the paint message.
			try {
				onPaintFace(g, IntPtr.Zero);
			} catch (Exception e) {
				PSDebug.Log("Exception in painting");
				PSDebug.LogException(e);
			}
		}

		/// <summary>
		/// The full image holds the face at base resolution; the over image is client-sized,
		/// receives the background, the scaled full image and the overlay, and is then copied to
		/// the screen.
		/// </summary>
		Bitmap fullImage_;
		Bitmap overImage_;
		Graphics fullGraphics_;
		Graphics overGraphics_;
		Rectangle fullImageRec_;

		/// <summary>
		/// A string literal is interned, so this one lock object is shared by every PSControl
		/// instance.
		/// </summary>
		object paintLock_ = "PSControl.PaintLock";
		/// <summary>
		/// Only IntPtr.Zero is passed here; a non-zero targetHdc leaves the finished frame in
		/// overImage_ without copying it to targetGraphics.
		/// </summary>
		void onPaintFace(Graphics targetGraphics, IntPtr targetHdc) {
			Rectangle rec = ClientRectangle;
			MethodInvoker invokeUpdate = null;
			// Until PSResource is initialized, as in the designer, only the design-mode
			// placeholder is drawn.
			if (!PSResource.Initialized) {
				targetGraphics.TextRenderingHint = TextRenderingHint.AntiAlias;
				OnPaintDesignModeImage(targetGraphics, rec);
				return;
			}
			// 凍結描画オプションなし
			if (!SupportFreezePainting) {
				// Without freeze painting the base OnPaint raises the Paint event; called off the
				// UI thread, the paint is instead posted to the UI thread as Update.
				if (!InvokeRequired) {
					base.OnPaint(new PaintEventArgs(targetGraphics, rec));
				} else {
					if (invokeUpdate == null)
						invokeUpdate = () => Update();
					// Not waited for: ForceRedraw holds paintLock_, which OnPaint on the UI thread
					// takes too.
					BeginInvoke(invokeUpdate);
				}
				return;
			}

			// A zero-sized client area would make the bitmap constructors below fail.
			if (rec.IsEmpty) return;

			// FullImage初期化
			// Freezed変更対策
			if (fullImage_ != null) {
				// 直接描画時、または画像の大きさが基準と違えば破棄
				if (DirectDrawing || fullImage_.Size != baseBounds_.Size) {
					// The full image is discarded when drawing is direct or its size no longer
					// matches the base bounds.
					fullGraphics_.Dispose();
					fullGraphics_ = null;
					fullImage_.Dispose();
					fullImage_ = null;
				}
			}
			if (fullGraphics_ == null && !DirectDrawing) {
				// Recreated at the current client size; createFullImage leaves it null for a zero
				// dimension, and painting stops then.
				createFullImage(rec.Width, rec.Height);
				if (fullGraphics_ == null) return;
			}

			// OverImage初期化
			if (overImage_ == null || overImage_.Size != rec.Size) {
				// The 24-bit over image is rebuilt only when the client size changes and reused
				// otherwise.
				if (overGraphics_ != null) overGraphics_.Dispose();
				if (overImage_ != null) overImage_.Dispose();
				overImage_ = new Bitmap(rec.Width, rec.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				overGraphics_ = Graphics.FromImage(overImage_);
			}

			
			// At ratio 1 no intermediate bitmap is used; the face is drawn straight into the over
			// image in the else branch below.
			if (SizeRatio != 1.0f && !DirectDrawing) {
				if (!OpaqueFullImage) {
					// Alpha Transparent化
					fullGraphics_.CompositingMode = CompositingMode.SourceCopy;
					// SourceCopy writes the transparent fill as is instead of blending it,
					// clearing the previous frame.
					fullGraphics_.FillRectangle(alphaBrush_, fullImageRec_);
					fullGraphics_.CompositingMode = CompositingMode.SourceOver;
				}
				fullGraphics_.TextRenderingHint = TextRenderingHint.AntiAlias;
				OnPaintFullImage(fullGraphics_, fullImageRec_);
			}


			Rectangle overRec = new Rectangle(0, 0, overImage_.Width, overImage_.Height);
			// SourceCopy lets the background replace whatever the over image held from the last
			// frame.
			if (!NoBackground) {
				overGraphics_.CompositingMode = CompositingMode.SourceCopy;
				GraphicsLib.PaintBackground(overGraphics_, this);
			}
			overGraphics_.CompositingMode = CompositingMode.SourceOver;
			if (SizeRatio != 1.0f) {
				InterpolationMode im = overGraphics_.InterpolationMode;
				if (!DirectDrawing) {
					overGraphics_.InterpolationMode = InterpolationMode.Default;
					// Scales the base-resolution face to client size; for example base 100x50 at
					// ratio 2 fills 200x100.
					overGraphics_.DrawImage(fullImage_, overRec, fullImageRec_, GraphicsUnit.Pixel);
				}
				overGraphics_.TextRenderingHint = TextRenderingHint.AntiAlias;
				// The overlay is drawn with nearest-neighbor interpolation, and the earlier mode
				// is restored after it.
				overGraphics_.InterpolationMode = InterpolationMode.NearestNeighbor;
				OnPaintOverImage(overGraphics_, overRec, SizeRatio);
				overGraphics_.InterpolationMode = im;
			} else {
				overGraphics_.TextRenderingHint = TextRenderingHint.AntiAlias;
				if (!DirectDrawing) {
					OnPaintFullImage(overGraphics_, overRec);
				}
				OnPaintOverImage(overGraphics_, overRec, SizeRatio);
			}
			// Reset to SourceCopy so the next frame starts in the mode the background step
			// expects.
			overGraphics_.CompositingMode = CompositingMode.SourceCopy;
			if (targetHdc != IntPtr.Zero) return;
			// The finished frame is copied to the target in one call.
			targetGraphics.DrawImage(overImage_, new Point(0, 0));
		}

		/// <summary>
		/// VisualStudioのデザイナ用の画像
		/// </summary>
		protected virtual void OnPaintDesignModeImage(Graphics g, Rectangle rec) {
			// Text is centered in light gray; with no PSFont a temporary 10-point monospace font
			// is used and disposed.
			GraphicsLib.DrawDesignModeClassInfo(g, this, Color.Gray, false);
			if (!string.IsNullOrEmpty(Text)) {
				if (Font != null) {
					g.DrawString(Text, Font, Brushes.LightGray, rec,
						GraphicsLib.StringFormats.MiddleCenter);
				} else {
					using (Font font = new Font(FontFamily.GenericMonospace, 10)) {
						g.DrawString(Text, font, Brushes.LightGray, rec,
							GraphicsLib.StringFormats.MiddleCenter);
					}
				}
			}
		}
		/// <summary>
		/// 凍結描画用
		/// </summary>
		protected virtual void OnPaintFullImage(Graphics g, Rectangle rec) {}

		/// <summary>
		/// 拡大後
		/// </summary>
		protected virtual void OnPaintOverImage(Graphics g, Rectangle rec, float sizeRate) {}

		///<summary>
		/// フル画像生成
		///</summary>
		private void createFullImage(int cx, int cy) {
			// The old objects are released first, so a zero width or height leaves both null,
			// which callers check.
			PSTools.SafeDispose(ref fullGraphics_);
			PSTools.SafeDispose(ref fullImage_);

			if (cx > 0 && cy > 0) {
				// OpaqueFullImage
				if (OpaqueFullImage) {
					// OpaqueFullImage selects a 24-bit bitmap with no alpha, which the transparent
					// clear in onPaintFace skips; otherwise a 32-bit ARGB bitmap is used.
					fullImage_ = new Bitmap(cx, cy, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
				} else {
					fullImage_ = new Bitmap(cx, cy, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				}
				fullGraphics_ = Graphics.FromImage(fullImage_);
				// Kept in step with the bitmap; onPaintFace uses it as the source rectangle when
				// scaling.
				fullImageRec_ = new Rectangle(0, 0, fullImage_.Width, fullImage_.Height);
			}
		}
		#endregion
	}
}
