/*
 * Shows one Image inside the control's drawing area, scaled to fit with its aspect ratio kept and
 * centred, over an optional solid back colour. Property setters only store the new value and
 * trigger a repaint. The drawing itself happens in OnPaintOverImage, which receives the target
 * rectangle. Outside design mode the box cannot be selected or reached with Tab.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls {
	/// <summary>
	/// コントロール上に、指定された画像を表示するコントロール。
	/// </summary>
	public class PSPictureBox : PSControl {
		private Image	image_;
		private Color	backColor_	= Color.Transparent;
		private bool	stretchSmallImage_ = true;

		/// <summary>
		/// 標準のコンストラクタ。
		/// </summary>
		public PSPictureBox() {
			// IPSDirectDrawSupport設定
			if (!PSDebug.IsDesignMode) {
				SetStyle(ControlStyles.Selectable, false);
				// Starts with OpaqueFullImage on, which matches the default Transparent back
				// colour because OnBackColorChanged keeps that option equal to BackColor.A == 0.
				SetControlOption(PSControlOption.OpaqueFullImage | PSControlOption.DirectDrawing, true);
				TabStop = false;
				TabIndex = 0;
			}
		}

		/// <summary>
		/// 指定された画像を表示する Imageクラスのインスタンスを取得または設定します。
		/// </summary>
		[Browsable(false)]
		public Image Image {
			get { return image_; }
			set {
				// Assigning the same instance again does not repaint.
				if (image_ != value) {
					image_ = value;
					Refresh();
				}
			}
		}

		/// <summary>
		/// 拡大時に歪んで見えます 縮小は歪んで見えないです
		/// そのため画像を小さなサイズで表示する際に拡大しない設定を追加します
		/// </summary>
		[DefaultValue(true)]
		public bool StretchSmallImage {
			get { return stretchSmallImage_; }
			set {
				if(value != stretchSmallImage_) {
					stretchSmallImage_	= value;
					// Before the window handle exists the change is only stored, and the first
					// paint picks it up.
					if (Created) {
						Refresh();
					}
				}
			}
		}

		/// <summary>
		/// 画像の背景色を取得または設定します。
		/// </summary>
		[DefaultValue(typeof(Color), "Color.Transparent")]
		public Color BackColor {
			get { return backColor_; }
			set {
				// Raising OnBackColorChanged from here updates OpaqueFullImage and repaints,
				// because this property is declared without override and so hides the base
				// BackColor.
				if (value != backColor_) {
					backColor_ = value;
					OnBackColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// コントロールが Tabキーを使用してフォーカスされるかどうかを示す値を取得または設定します。
		/// フォーカス対象外設定にすると void LayoutEngine.ComputeTabOrderForChildControls(Control parent)
		/// で例外をなげる。このため、設定そのものを封じます。常時 false になります。
		/// </summary>
		[DefaultValue(false)]
		[Browsable(false)]
		public new bool TabStop {
			// Passes straight through to the base; the constructor sets it to false outside design
			// mode, and Browsable(false) keeps it out of the property grid.
			get { return base.TabStop; }
			set { base.TabStop = value; }
		}

		/// <summary>
		/// コントロール内の Tab 順序を決定する値を取得または設定します。
		/// フォーカス対象外設定にすると void LayoutEngine.ComputeTabOrderForChildControls(Control parent)
		/// で例外をなげる。このため、設定そのものを封じます。常時 0 になります。
		/// </summary>
		[DefaultValue(0)]
		[Browsable(false)]
		public new int TabIndex {
			get { return base.TabIndex; }
			set { base.TabIndex = value; }
		}

		/// <summary>
		/// BackColor プロパティが変更されたときに発生します。
		/// </summary>
		/// <param name="e">イベント データを格納している EventArgs。</param>
		protected override void OnBackColorChanged(EventArgs e) {
			base.OnBackColorChanged(e);
			// 不透明度の変更
			SetControlOption(PSControlOption.OpaqueFullImage, BackColor.A == 0);
			if (Created) {
				Refresh();
			}
		}

		/// <summary>
		/// フォーカスの入力を受け取ったときに発生します。
		/// </summary>
		/// <param name="e">イベント データを格納している EventArgs。</param>
		protected override void OnGotFocus(EventArgs e) {
			// A repaint on focus lets the image redraw in its focused state.
			base.OnGotFocus(e);
			// フォーカスを受け取ると再描画されるようにします。
			Refresh();
		}

		/// <summary>
		/// ビューが 1.0の比率のサイズ上に描画を行いたいときに発生します。
		/// 比率を返すには、SizeRatioを用いることを推奨します。
		/// </summary>
		/// <param name="g">ビューが使用する Graphics。</param>
		/// <param name="rec">ビュー上のビューポート。</param>
		/// <param name="sizeRate">親コントロールのサイズ変更比率。 1.0だったら標準サイズ。</param>
		protected override void OnPaintOverImage(Graphics g, Rectangle rec, float sizeRate) {
			// 背景色を描画する
			if (BackColor != Color.Transparent) {
				using (Brush brush = new SolidBrush(BackColor)) {
					g.FillRectangle(brush, rec);
				}
			}

			// 画像を描画する。
			Image image = Image;
			if (image != null) {
				// 転送先の表示領域と表示位置
				Rectangle destRec	= default(Rectangle);
				// 元画像の表示領域と表示位置
				Rectangle srcRec	= new Rectangle(0, 0, image.Width, image.Height);

				InterpolationMode old = g.InterpolationMode;
				// The native-size branch needs the image to be smaller on both axes; an image of
				// 100x300 in a 200x200 area is still scaled.
				if (!StretchSmallImage &&
					image.Width < rec.Width && image.Height < rec.Height) {
					// 拡大しない設定
					destRec.Size = image.Size;
					g.InterpolationMode = InterpolationMode.High;
				}
				else {
					// どちらの画像伸縮比率が大きいか調べる
					double	xRatio = (double)rec.Width / image.Width;
					double	yRatio = (double)rec.Height / image.Height;
					// Fits by the smaller of the two ratios. For rec 200x100 and image 400x100,
					// xRatio 0.5 < yRatio 1.0, so destRec becomes 200x50, and the centring below
					// gives X = 0 and Y = (100 - 50) / 2 = 25.
					if (xRatio < yRatio) {
						// 横のほうが伸縮比率が小さい
						destRec.Width	= rec.Width;
						destRec.Height	= rec.Width * image.Height / image.Width;
					}
					else {
						// 縦のほうが伸縮比率が小さい
						destRec.Width	= rec.Height  * image.Width / image.Height;
						destRec.Height	= rec.Height;
					}
					g.InterpolationMode = InterpolationMode.Low;
				}

				// アスペクト比を維持したまま中央に配置する
				destRec.X	= (rec.Width - destRec.Width) / 2;
				destRec.Y	= (rec.Height - destRec.Height) / 2;

				// 指定された領域だけ描画する
				g.DrawImage(image, destRec, srcRec, GraphicsUnit.Pixel);
				// Restores the interpolation mode because the Graphics comes from the caller and
				// may be used after this method returns.
				g.InterpolationMode = old;
			}
		}
	}

}
