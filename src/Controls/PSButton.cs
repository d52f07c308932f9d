/*
 * Implements a clickable button whose look comes from resource images and brushes chosen by state.
 * ResourceChanged loads per-state images, text brushes and spacing. Mouse and keyboard handlers
 * track a pressed flag and raise Click. Painting builds a ButtonFacePaintData from the current
 * state and hands it to the current IButtonFacePainter, by default the nested painter that reads
 * the button's images, icon and text. The full-image pass draws the background and icon, while the
 * sized pass draws only the text, scaled by SizeRatio.
 */
namespace daldenia.PSResourceLib.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using daldenia.PSResourceLib;
	using daldenia.PSResourceLib.Controls.Design;
	using daldenia.PSResourceLib.Drawing;


	/// <summary>
	/// イベントを含むイメージを持つ、プレイステーションアプリケーションのためのボタンを表現します。
	/// </summary>
	/// <remarks>ボタンを使用すると、ユーザーはクリックして一連のアクションを開始できます。フェース型を切り替えることが可能な汎用のコマンドボタンを、
	/// 必要に応じて複数インスタンス化して使用できます。</remarks>
	[DefaultEvent("Click")]
	public class PSButton : PSControl
	{
		/// <summary>
		/// True from a left press or a Space/Return key-down until the matching release. While set,
		/// painting uses the Press state and a one-pixel offset.
		/// </summary>
		private bool press_ = false;
		private ImageElement[] imgs_;
		private ImageElement icon_;
		private Brush[] textBrush_;
		private System.Windows.Forms.Padding innerMargin_;
		private int iconTextInterval_;
		private ContentAlignment textAlign_ = ContentAlignment.MiddleCenter;
		private IButtonFacePainter painter_;
		/// <summary>
		/// Set just before this class calls OnClick, so the override lets exactly one Click
		/// through; any other OnClick call while it is false raises nothing.
		/// </summary>
		private bool clickFired_;

		/// <summary>
		/// 新しいボタンを初期化します。
		/// </summary>
		public PSButton()
		{
			DefaultResourceName = "Button";
			SetControlOption(PSControlOption.NeedHilite, true);
			painter_ = new DefaultButtonFacePainter(this);
		}

		protected override void ResourceChanged(ResControl rc)
		{
			// Slots are nrm, hil, focus, prs, dis, the same order as the state index in
			// makePaintData. Missing ones fall back in order, so a lone normal image serves all
			// five, because focus copies hil after hil has already been filled.
			imgs_ = rc.GetImages(new string[] { "nrm", "hil", "focus", "prs", "dis" }, false);
			if(imgs_[1] == null) imgs_[1] = imgs_[0];
			if(imgs_[2] == null) imgs_[2] = imgs_[1];
			if(imgs_[3] == null) imgs_[3] = imgs_[1];
			if(imgs_[4] == null) imgs_[4] = imgs_[0];

			// Brushes are read only when a font is set. Otherwise textBrush_ keeps its earlier
			// value; if it was never loaded, the paint data carries a null TextBrush and the
			// default painter skips text.
			if(Font != null) {
				textBrush_ = rc.Props.GetBrushArray(new string[] { "textBrush_nrm", "textBrush_hil", "textBrush_focus", "textBrush_prs", "textBrush_dis" }, null);
				if(textBrush_[0] == null) textBrush_[0] = Brushes.Black;
				if(textBrush_[1] == null) textBrush_[1] = textBrush_[0];
				if(textBrush_[2] == null) textBrush_[2] = textBrush_[1];
				if(textBrush_[3] == null) textBrush_[3] = textBrush_[1];
				if(textBrush_[4] == null) textBrush_[4] = textBrush_[0];
			}
			// Replaces any icon assigned through Icon whenever resources change.
			icon_ = rc.TryGetImage("icon");
			if(Font != null || icon_ != null) {
				innerMargin_ = rc.Props.GetMargin("innerMargin", Padding.Empty);
				iconTextInterval_ = rc.Props.GetInt("iconTextInterval", 0);
			}
		}

		/// <summary>
		/// Setting this does not repaint; the new icon appears on the next paint.
		/// </summary>
		public ImageElement Icon
		{
			get { return icon_; }
			set { icon_ = value; }
		}

		/// <summary>
		/// ボタンテキストの表示位置を取得、設定します。
		/// </summary>
		[DefaultValue(ContentAlignment.MiddleCenter)]
		public ContentAlignment TextAlign
		{
			get { return textAlign_; }
			set
			{
				if(value != textAlign_) {
					textAlign_ = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// ボタンの描画に使用するボタンフェイス描画インタフェースを取得します。
		/// </summary>
		public IButtonFacePainter ButtonFacePainter { get { return painter_; } }

		/// <summary>
		/// ヒントテキストを取得、設定します。
		/// </summary>
		[Editor(typeof(PSMultilineTextEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue("")]
		[Browsable(true)]
		public new string ToolTipText
		{
			get { return base.ToolTipText; }
			set { base.ToolTipText = value; }
		}

		/// <summary>
		/// ボタン表示に用いるボタンフェイス描画インタフェースを指定します。
		/// </summary>
		/// <param name="painter">ボタンフェイス描画インタフェースのインスタンス。nullの場合は既定の実装が使用されます。</param>
		public void SetButtonFacePainter(IButtonFacePainter painter)
		{
			if(painter == null) {
				painter_ = new DefaultButtonFacePainter(this);
			} else {
				painter_ = painter;
			}
			Refresh();
		}


		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			Refresh();
		}
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}
		/// <summary>
		/// Clearing press_ and capture here means a key-up or mouse-up after focus moves away
		/// raises no Click.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			press_ = false;
			Capture = false;
			base.OnLostFocus(e);
			Invalidate();
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Space || e.KeyCode == Keys.Return) {
				press_ = true;
				Refresh();
			}
			base.OnKeyDown(e);
		}
		/// <summary>
		/// Click fires only if press_ is still set, that is, if focus or capture loss did not
		/// cancel the press since key-down.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Space || e.KeyCode == Keys.Return) {
				if(press_) {
					press_ = false;
					clickFired_ = true;
					OnClick(EventArgs.Empty);
					Refresh();
				}
			}
			base.OnKeyUp(e);
		}

		/// <summary>
		/// Capturing the mouse keeps mouse-up coming to this control even when the button is
		/// released outside it.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left) {
				press_ = true;
				Capture = true;
				Refresh();
			}
			base.OnMouseDown(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left) {
				if(press_) {
					press_ = false;
					Capture = false;
					// A release outside the client area cancels the click but still redraws the
					// unpressed face.
					if(ClientRectangle.Contains(e.Location)) {
						clickFired_ = true;
						OnClick(EventArgs.Empty);
					}
					Refresh();
				}
			}
			base.OnMouseUp(e);
		}
		protected override void OnClick(EventArgs e)
		{
			if(clickFired_) {
				clickFired_ = false;
				base.OnClick(e);
			}
		}

		/// <summary>
		/// Any capture loss while pressed cancels the press without a click. After a normal release
		/// or focus loss, press_ is already false, so this does nothing.
		/// </summary>
		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			if(press_) {
				press_ = false;
				Refresh();
			}
			base.OnMouseCaptureChanged(e);
		}
		protected override void OnPaintDesignModeImage(Graphics g, Rectangle rec)
		{
			GraphicsLib.DrawDesignModeClassInfo(g, this, Color.LightCoral, false);

			if(Font != null) {
				using(StringFormat sf = new StringFormat()) {
					GraphicsLib.SetTextAlignFormat(sf, TextAlign);
					g.DrawString(Text, Font, Brushes.LightGray, rec, sf);
				}
			}
		}

		protected override void OnPaintFullImage(Graphics g, Rectangle rec)
		{
			painter_.PaintButtonFullImage(makePaintData(g, rec));
		}

		protected override void OnPaintOverImage(Graphics g, Rectangle rec, float sizeRate)
		{
			painter_.PaintButtonSizedImage(makePaintData(g, rec));
		}

		/// <summary>
		/// States are checked in priority order Disabled, Press, Focus, Hilite, Normal, so a
		/// disabled button paints as disabled even while held. The index matches the
		/// nrm/hil/focus/prs/dis arrays.
		/// </summary>
		private ButtonFacePaintData makePaintData(Graphics g, Rectangle rec)
		{
			ButtonFaceState state;
			int stateIndex;
			if(Enabled == false) {
				state = ButtonFaceState.Disabled;
				stateIndex = 4;
			} else if(press_) {
				state = ButtonFaceState.Press;
				stateIndex = 3;
			} else if(Focused) {
				state = ButtonFaceState.Focus;
				stateIndex = 2;
			} else if(Hilite) {
				state = ButtonFaceState.Hilite;
				stateIndex = 1;
			} else {
				state = ButtonFaceState.Normal;
				stateIndex = 0;
			}
			// A pressed face is shifted one pixel right and down, e.g. bounds (0,0,80,24) become
			// (1,1,80,24).
			if(press_) {
				rec.X++;
				rec.Y++;
			}
			return new ButtonFacePaintData {
				Graphics = g,
				Bounds = rec,
				State = state,
				TextBrush = textBrush_ != null ? textBrush_[stateIndex] : null,
				InnerMargin = innerMargin_,
				IconTextInterval = iconTextInterval_,
			};
		}

		class DefaultButtonFacePainter : IButtonFacePainter
		{
			private PSButton owner_;
			public DefaultButtonFacePainter(PSButton owner)
			{
				owner_ = owner;
			}

			public void PaintButtonFullImage(ButtonFacePaintData pd)
			{
				var g = pd.Graphics;
				var rec = pd.Bounds;

				// Maps the state back to the array index used by ResourceChanged; an unlisted
				// state falls back to the normal image.
				int stateIndex = 0;
				switch(pd.State) {
				case ButtonFaceState.Normal: stateIndex = 0; break;
				case ButtonFaceState.Hilite: stateIndex = 1; break;
				case ButtonFaceState.Focus: stateIndex = 2; break;
				case ButtonFaceState.Press: stateIndex = 3; break;
				case ButtonFaceState.Disabled: stateIndex = 4; break;
				}
				if(owner_.imgs_[stateIndex] != null) {
					GraphicsLib.DrawImage(g, rec, owner_.imgs_[stateIndex]);
				}

				// アイコンを、左寄せかつ上下は中央揃えで描画します。
				if(owner_.Icon != null) {
					int x, y;
					// Centred example: width 100, left and right margins 4 and icon width 16 give
					// x = 4 + (92 - 16) / 2 = 42. Both positions come from the margins alone, not
					// from rec.X or rec.Y, so the press offset shifts the background but not the
					// icon.
					if(owner_.Font == null || string.IsNullOrEmpty(owner_.Text)) {
						// Font or Text 指定がない場合は、画像の左上寄せではなく中央揃えで描画する。
						x = pd.InnerMargin.Left + ((rec.Width - pd.InnerMargin.Horizontal) - owner_.Icon.Rect.Width) / 2;
						y = pd.InnerMargin.Top + ((rec.Height - pd.InnerMargin.Vertical) - owner_.Icon.Rect.Height) / 2;
					} else {
						// 従来の挙動を踏襲する（左寄せ）
						x = pd.InnerMargin.Left;
						y = pd.InnerMargin.Top + ((rec.Height - pd.InnerMargin.Vertical) - owner_.Icon.Rect.Height) / 2;
					}
					g.DrawImage(owner_.Icon.Image, x, y, owner_.Icon.Rect, GraphicsUnit.Pixel);
				}
			}

			public void PaintButtonSizedImage(ButtonFacePaintData pd)
			{
				var g = pd.Graphics;
				// Uses the button's base client rectangle rather than pd.Bounds, and multiplies it
				// by SizeRatio only after the margins and icon space are applied, so layout is
				// done in unscaled units.
				var rec = owner_.BaseClientRectangle;
				var font = owner_.SizedFont;

				if(font != null && pd.TextBrush != null && !string.IsNullOrEmpty(owner_.Text)) {
					// アイコンはモデルで決定し、サイズは変更しない
					Size iconSize;
					if(owner_.Icon != null) {
						iconSize = owner_.Icon.Rect.Size;
					} else {
						iconSize = Size.Empty;
					}

					// Textが読めないことが多かったのでとりあえずRECT直寄せで表示
					Rectangle textRec = GraphicsLib.AddMargin(rec, pd.InnerMargin);
					// Text starts after the icon width plus the interval, whatever the alignment;
					// with no icon only the interval is reserved.
					textRec.X += iconSize.Width + pd.IconTextInterval;
					textRec.Width -= (iconSize.Width + pd.IconTextInterval);

					// テキストの描画
					using(StringFormat sf = new StringFormat()) {
						// With no hotkey prefix, an ampersand in Text is drawn as is.
						sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
						sf.Trimming = StringTrimming.None;
						GraphicsLib.SetTextAlignFormat(sf, owner_.TextAlign);

						// 描画範囲をスケーリングする
						textRec = textRec.Multiply(owner_.SizeRatio);
						// The press offset is added after scaling, so it stays one pixel at any
						// size ratio.
						if(pd.State == ButtonFaceState.Press) {
							textRec.Offset(1, 1);
						}
						g.DrawString(owner_.Text, font, pd.TextBrush, textRec, sf);
					}
				}
			}
		}
	}
}
