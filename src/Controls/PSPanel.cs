using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace daldenia.PSResourceLib.Controls {
	/// <summary>
	/// 背景を描画し、子コントロールを保持する
	/// </summary>
	[Designer(typeof(ParentControlDesigner))]
	public class PSPanel : UserControl, IBackgroundPainter, IPSFreezableObject, IPSFreezableContainer {

		/// <summary>
		/// フリーズ時のレイアウアウトロジックを使うためのポインタと思ってください
		/// </summary>
		private FreezeLayoutEngine freezeLayout_;

		/// <summary>
		/// デフォルトのコンストラクタです
		/// PSDebug.IsDesignmode を参照して、デザイナー中と通常で
		/// 挙動を変えています。通常時の挙動を変更したい場合はココを弄ってください
		/// </summary>
		public PSPanel()
			: base() {
			// ちゃんと設計時には通常含める設定
			if(!PSDebug.IsDesignMode) {
				// フォーカスが外部または子に絶対に当たらないように
				SetStyle(ControlStyles.Selectable, false);
				// 自分で背景を塗る
				SetStyle(ControlStyles.AllPaintingInWmPaint, true);
				// Like the selectable style above, tab settings change only at run time and leave
				// the designer unaffected.
				TabStop = false;
				TabIndex = 0;
			}
		}

		/// <summary>
		/// 背景の画像です
		/// </summary>
		public ImageElement BackgroundImage { get; set; }

		#region オブジェクトプロパティ

		/// <summary>
		/// コントロールが Tabキーを使用してフォーカスされるかどうかを示す値を取得または設定します。
		/// フォーカス対象外設定にすると void LayoutEngine.ComputeTabOrderForChildControls(Control parent)
		/// で例外をなげる。このため、設定そのものを封じます。常時 false になります。
		/// </summary>
		[DefaultValue(false)]
		[Browsable(false)]
		public new bool TabStop {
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
		/// パネルの描画を行わないかどうかを取得または設定します
		/// </summary>
		[DefaultValue(false)]
		public bool NoPaint { get; set; }

		/// <summary>
		/// リサイズ時に WM_UPDATELOCKを使わないかどうか です
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool NoResizeUpdateLock { get; set; }

		#endregion

		#region override PSPanel が持っているイベント関係の処理の単純上書きしたいだけ

		/// <summary>
		/// 子コントロールが追加された場合、フリーズ中ならフリーズさせてコレクションに加える
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e) {
			base.OnControlAdded(e);
			// Freezedかつ、初期化された場合のみ
			if(!PSDebug.IsDesignMode &&
				Freezed && e.Control is IPSFreezableObject) {
				IPSFreezableObject obj = e.Control as IPSFreezableObject;
				// フリーズしていない場合フリーズさせる
				if(!obj.Freezed)
					obj.Freeze(freezeLayout_.SizeRatio);
				freezeLayout_.AddFreezedObject(obj);
			}
		}

		/// <summary>
		/// 子コントロールが削除された場合　コレクションから外す
		/// </summary>
		protected override void OnControlRemoved(ControlEventArgs e) {
			// Removal is tracked whenever a layout exists, whether or not the child was frozen
			// through this panel.
			base.OnControlRemoved(e);
			// Freeze状態で、系列コントロールがIPSFreezableObject
			// であるか探す (非同期初期化のため null チェック)
			if(!PSDebug.IsDesignMode && freezeLayout_ != null &&
				e.Control is IPSFreezableObject) {
				IPSFreezableObject obj = e.Control as IPSFreezableObject;
				freezeLayout_.RemoveFreezedObject(obj);
			}
		}

		/// <summary>
		/// サイズが変更された際に呼ばれるメソッドです
		/// </summary>
		/// <param name="eventargs">イベント データを格納している EventArgs。</param>
		protected override void OnResize(EventArgs eventargs) {
			// イベント実行中にMyが非同期実行されても困るので
			// 非同期初期化中は無処理
			if(!PSDebug.IsDesignMode
				&& freezeLayout_ != null) {
				// Without the update lock the layout runs directly, and intermediate states may be
				// drawn.
				if(NoResizeUpdateLock) {
					freezeLayout_.OnResize(SizeRatio);
					return;
				}
				// The lock is a using block, so it is released even if the layout throws.
				using(new WindowUpdateLock(this))
					freezeLayout_.OnResize(SizeRatio);
			}
		}

		/// <summary>
		/// マウスダウンは無視します
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) { }
		/// <summary>
		/// 背景イメージを描画する
		/// </summary>
		/// <param name="e">画面情報が入ってるよ</param>
		protected override void OnPaintBackground(PaintEventArgs e) {
			// Until PSResource is initialized, the default background painting is used.
			if(!PSResource.Initialized) {
				base.OnPaintBackground(e);
				return;
			}
			if(!NoPaint) {
				// NoPaint skips both the shared background and the panel's own image.
				GraphicsLib.PaintBackground(e.Graphics, this);
				if(BackgroundImage != null)
					GraphicsLib.DrawImage(e.Graphics, ClientRectangle, BackgroundImage);
			}
		}

		/// <summary>
		/// デザイン時に枠線を描画する
		/// </summary>
		/// <param name="e">画面情報が入ってるよ</param>
		protected override void OnPaint(PaintEventArgs e) {
			// Outside the designer nothing is drawn here; all run-time drawing happens in
			// OnPaintBackground.
			if(PSDebug.IsDesignMode) {
				Rectangle rc = ClientRectangle;
				Graphics g = e.Graphics;
				// The rectangle is one pixel smaller, so its right and bottom edges stay inside
				// the client area.
				using(Pen p = new Pen(Color.FromArgb(unchecked((int)0xFF606060)), 1F)) {
					p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					g.DrawRectangle(p, new Rectangle(0, 0, rc.Width - 1, rc.Height - 1));
				}
			}
		}

		#endregion


		#region 背景描画関連

		/// <summary>
		/// 背景描画メソッドです
		/// </summary>
		/// <param name="g">描画先</param>
		/// <param name="rec">属性にあるサイズがこれ必要なサイズ。<br />
		/// X, Y は 描画位置のオフセットになります</param>
		/// <returns>背景画像がない場合 false.<br />
		/// 自作のコントロールでtrueな場合、背景スプライトを描画しません
		/// サイズや座標は、指定された座標などを考慮してありませんのでご注意。</returns>
		public bool PaintBackground(Graphics g, Rectangle rec) {
			// In the designer, true is returned even without a background image, so callers skip
			// their own background.
			if(PSDebug.IsDesignMode) {
				using(Brush brush = new SolidBrush(BackColor)) g.FillRectangle(brush, rec);
				return true;
			}
			if(BackgroundImage == null) return false;
			// The offset is negated so the image stays aligned to this panel's origin while
			// drawing into a child's area. Example: a child at (10,20) draws from (-10,-20).
			rec.X = -rec.X;
			rec.Y = -rec.Y;
			// Width and height always come from this panel's client area, whatever size was passed
			// in.
			rec.Width = ClientRectangle.Width;
			rec.Height = ClientRectangle.Height;
			GraphicsLib.DrawImage(g, rec, BackgroundImage);

			return true;
		}

		#endregion

		#region 独自拡張パネルのための追加プロパティ


		/// <summary>
		/// コントロールがフリーズされたかを取得する。
		/// フリーズ後は、グラフィクスの行われた以後でも
		/// Bounds プロパティを書き換えることで、1.0比率基準で渡るサイズ、座標に変更できる。
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Freezed { get; private set; }

		/// <summary>
		/// フリーズ後、現在の比率を取得
		/// フリーズ中でなければ 1.0f を返す。
		/// 現在の比率に再設定すると Boundsに UpdateLayoutが走るよ
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float SizeRatio {
			get {
				// Before Freeze, reads return 1.0 and writes are ignored.
				return freezeLayout_ != null ? freezeLayout_.SizeRatio : 1.0f;
			}
			set {
				if(freezeLayout_ != null)
					freezeLayout_.SizeRatio = value;
			}
		}

		/// <summary>
		/// フリーズ後座標図にある pos プロパティの基準値を取得、設定する
		/// フリーズ中でなければ 実際の位置とサイズを返す、設定すると 実際の位置とサイズが更新される
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Rectangle BaseBounds {
			get {
				// After Freeze, this reads and writes the unscaled base rectangle instead of the
				// live bounds.
				return Freezed ? freezeLayout_.BaseBounds : Bounds;
			}
			set {
				if(Freezed)
					freezeLayout_.BaseBounds = value;
				else
					Bounds = value;
			}
		}

		/// <summary>
		/// 端数を処理するための合成用四角側
		/// 常に Size.Empty を返します。
		/// </summary>
		public Size RatioOffset {
			get { return Size.Empty; }
		}

		/// <summary>
		/// コントロールと、フリーズ可能な子コントロールをフリーズします。<br />
		/// Freeze後はフリーズ状態を解かない限り基本的に相対座標で動作する。
		/// 既にフリーズされている場合は何もしません。
		/// </summary>
		/// <param name="sizeRatio">フリーズ時のサイズ比率</param>
		public void Freeze(float sizeRatio) {
			// A second call does nothing, so the ratio and base bounds stay as captured on the
			// first call.
			if(!Freezed) {
				Freezed = true;
				// フリーズ確定後に比率を設定するプロパティを使う
				SizeRatio = sizeRatio;
				freezeLayout_ = new FreezeLayoutEngine(this, true);
				freezeLayout_.SizeRatio = sizeRatio;
				// Base bounds are taken from the live bounds at the moment of freezing.
				freezeLayout_.BaseBounds = Bounds;
				// 子コントロールをフリーズする
				foreach(Control c in Controls) {
					if(c is IPSFreezableObject) {
						IPSFreezableObject child = c as IPSFreezableObject;
						// Each child is frozen at the layout's ratio and then tracked, so later
						// resizes reach it.
						child.Freeze(freezeLayout_.SizeRatio);
						freezeLayout_.AddFreezedObject(child);
					}
				}
			}
		}

		#endregion
	}
}
