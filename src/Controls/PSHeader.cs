/*
 * Draws a header row from a ColumnData array and reports clicks on its columns. Each column is
 * drawn by an IColumnPainter; ResourceChanged creates a DefaultColumnPainter the first time and
 * later only refreshes that default painter's resources. Column widths come from Size, where -1
 * stretches a column to the right edge. columnInterval_ separates columns in painting, hit testing
 * and EnumColumnBounds alike. Mouse down on a column stores pressIdx_ and captures the mouse,
 * mouse up over the same column raises ColumnClicked, and losing capture cancels the press.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// カラム内アイテムの描画情報
	/// </summary>
	public struct ColumnItemPaintArgs
	{
		/// <summary>
		/// 描画先
		/// </summary>
		public Graphics Graphics;
		/// <summary>
		/// 描画する領域
		/// </summary>
		public Rectangle Bounds;
		/// <summary>
		/// 描画するアイテムのデータ
		/// </summary>
		public object ItemData;

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		/// <param name="g">描画先</param>
		/// <param name="bounds">描画する領域</param>
		/// <param name="itemData">描画するアイテムのデータ</param>
		public ColumnItemPaintArgs(Graphics g, Rectangle bounds, object itemData)
		{
			this.Graphics = g;
			this.Bounds = bounds;
			this.ItemData = itemData;
		}
	}

	/// <summary>
	/// カラム情報
	/// </summary>
	public class ColumnData
	{
		/// <summary>
		/// カラム内テキストの表示方向
		/// </summary>
		public ItemTextAlign ItemTextAlign;
		/// <summary>
		/// カラム名
		/// </summary>
		public string Text;
		/// <summary>
		/// カラムサイズ
		/// -1を設定すると、そのカラムは最終カラム扱いになり、
		/// 別のカラム設定は無効になります。
		/// </summary>
		public int Size;
		/// <summary>
		/// ソート状態
		/// </summary>
		public ColumnSortState SortState;

		/// <summary>
		/// 任意情報
		/// </summary>
		public object Tag;
	}

	/// <summary>
	/// カラムクリックイベントの引数
	/// </summary>
	public class ColumnClickEventArgs : EventArgs
	{
		/// <summary>
		/// 押されたカラムのインデックス
		/// </summary>
		public int Index;
		/// <summary>
		/// 押されたカラムの設定
		/// </summary>
		public ColumnData Column;
	}

	#region ■PSHeader
	/// <summary>
	/// ヘッダーコントロールです。
	/// </summary>
	public class PSHeader : PSControl
	{
		#region カラムデータ描画インターフェース
		/// <summary>
		/// カラムデータ描画インターフェースです。
		/// </summary>
		public interface IColumnPainter
		{
			/// <summary>
			/// 指定領域にカラムデータを描画します。
			/// </summary>
			/// <param name="g">描画先</param>
			/// <param name="paintData">描画情報</param>
			void DrawColumn(Graphics g, PSHeader.ColumnPaintData paintData);
		}
		#endregion

		/// <summary>
		/// カラムペインタの描画領域です。
		/// </summary>
		public class ColumnPaintData
		{
			/// <summary>
			/// 描画するヘッダコントロール
			/// </summary>
			public PSHeader Header;
			/// <summary>
			/// 描画する領域
			/// </summary>
			public Rectangle Bounds;
			/// <summary>
			/// 描画するカラムのインデックス
			/// </summary>
			public int Index;
			/// <summary>
			/// 描画するカラムの設定
			/// </summary>
			public ColumnData Column;
			/// <summary>
			/// 押されているか
			/// </summary>
			public bool Pressed;
		}

		#region デフォルトのカラム描画
		/// <summary>
		/// デフォルトのカラムデータ描画クラスです。
		/// </summary>
		public class DefaultColumnPainter : IColumnPainter
		{
			/// <summary>
			/// The owner is read at draw time for Enabled and Font, so the header's current values
			/// are always used.
			/// </summary>
			PSHeader owner_;

			ImageElement[] sortIcon_;

			Brush[] bkgndBrushes_;
			Brush[] textBrushes_;
			Padding innerMargin_;

			internal DefaultColumnPainter(PSHeader owner, ResControl rc)
			{
				owner_ = owner;
				SetResource(rc);
			}

			public void SetResource(ResControl rc)
			{
				// Indexed by stateIdx: 0 normal, 1 pressed, 2 disabled. The text brushes use the
				// same order.
				bkgndBrushes_ = rc.Props.GetBrushArray(
					new string[] { "columnBrush_nrm", "columnBrush_prs", "columnBrush_dis" },
					null
					);
				// Index 0 is drawn for Ascending and index 1 for any other non-None sort state.
				sortIcon_ = rc.GetImages("sortIcon_asc", "sortIcon_desc");
				textBrushes_ = rc.Props.GetBrushArray(
					new string[] { "textBrush_nrm", "textBrush_prs", "textBrush_dis" }
					);
				innerMargin_ = rc.Props.GetMargin("innerMargin");
			}

			public void DrawColumn(Graphics g, PSHeader.ColumnPaintData paintData )
			{
				int stateIdx;
				// A null Column marks the filler area to the right of the last column, and this
				// painter draws nothing there. A custom painter may still fill it.
				if ( paintData.Column == null ) {
					return;
				}
				else {
					// While disabled the column paints as disabled, never as pressed.
					if ( !owner_.Enabled )
						stateIdx = 2;
					else if ( paintData.Pressed )
						stateIdx = 1;
					else
						stateIdx = 0;
				}

				// 背景
				g.FillRectangle(bkgndBrushes_[stateIdx], paintData.Bounds);

				// 内部描画領域
				Rectangle innerRec = paintData.Bounds.AddMargin(innerMargin_);

				// カラムのテキストを描画します。
				if ( !string.IsNullOrEmpty(paintData.Column.Text) && textBrushes_ != null ) {
					if ( owner_.Font != null ) {
						// Text is centered in innerRec, which is Bounds adjusted by innerMargin_.
						// It is only drawn when the column has text, text brushes exist and the
						// owner has a font.
						g.DrawString(paintData.Column.Text, owner_.Font, textBrushes_[stateIdx],
							innerRec, GraphicsLib.StringFormats.MiddleCenter);
					}
				}

				// ソートアイコンの描画
				if ( paintData.Column.SortState != ColumnSortState.None ) {
					Rectangle iconRec = innerRec;
					ImageElement ieSortIcon
						= paintData.Column.SortState == ColumnSortState.Ascending ?
							sortIcon_[0] :
							sortIcon_[1];

					// The sort icon is placed against innerRec's right edge at its natural size
					// and vertically centered.
					iconRec.X = iconRec.Right - ieSortIcon.Rect.Width;
					iconRec.Y = innerRec.Top + (innerRec.Height - ieSortIcon.Rect.Height) / 2;
					iconRec.Width = ieSortIcon.Rect.Width;
					iconRec.Height = ieSortIcon.Rect.Height;
					GraphicsLib.DrawImage(g, iconRec, ieSortIcon);
				}
			}
		}
		#endregion

		/// <summary>
		/// columnInterval_ is the gap in pixels placed after each column.
		/// </summary>
		PSHeader.IColumnPainter columnPainter_;
		int columnInterval_;

		/// <summary>
		/// Never null, because the Column setter replaces null with an empty array.
		/// </summary>
		ColumnData[] columns_ = new ColumnData[0];

		/// <summary>
		/// 押されているカラムのインデックス
		/// </summary>
		int pressIdx_ = -1;

		#region ■構成メソッド
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public PSHeader()
		{
			DefaultResourceName = "Header";
			Selectable = false;
		}

		protected override void ResourceChanged(ResControl rc)
		{
			// The first resource change installs the default painter. After that, only a
			// DefaultColumnPainter is refreshed; any other painter keeps its own state.
			if ( columnPainter_ == null ) {
				SetColumnPainter(null);
			}
			else if ( columnPainter_ is DefaultColumnPainter ) {
				((DefaultColumnPainter)columnPainter_).SetResource(rc);
			}
			
			columnInterval_ = rc.Props.GetInt("columnInterval", 0);
		}
		#endregion

		#region Column の描画サポート
		private void SetColumnPainter(IColumnPainter painter)
		{
			if ( painter == null ) {
				columnPainter_ = new DefaultColumnPainter(this, Resource);
			}
			else {
				columnPainter_ = painter;
			}

			Refresh();
		}

		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		DefaultValue(true)]
		public bool ColumnClickable
		{
			get { return columnClickable_; }
			set { columnClickable_ = value; }
		}

		/// <summary>
		/// カラムの情報を取得・設定します。
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ColumnData[] Column
		{
			get { return columns_; }
			set
			{
				// The given array is stored by reference. Later edits to its elements are not
				// drawn until something repaints.
				columns_ = (value == null) ? new ColumnData[0] : value;
				Refresh();
			}
		}

		/// <summary>
		/// 各カラムの矩形領域に対してメソッドを発行します。
		/// </summary>
		/// <param name="baseRec">基準となる矩形領域</param>
		/// <param name="action">カラムごとに発行するアクションデリゲート</param>
		public void EnumColumnBounds(Rectangle baseRec, Action<int, ColumnData, Rectangle> action)
		{
			// Calls the action once per column, with no early stop. The stretched width is taken
			// from BaseBounds, not baseRec. Example: BaseBounds width 300, baseRec.X 0, sizes 100
			// and -1, interval 5 give (0, 100) and (105, 195).
			if ( Column == null )
				return;

			Rectangle rec = this.BaseBounds;
			Rectangle drawRec = baseRec;
			
			int idx = 0;
			drawRec.Width = 0;

			foreach ( ColumnData coldt in Column ) {
				if ( coldt.Size == -1 ) {
					drawRec.Width = rec.Width - drawRec.Left;
				}
				else {
					drawRec.Width = coldt.Size;
				}
				action(idx, coldt, drawRec);

				idx++;
				drawRec.X = drawRec.Right + columnInterval_;
			}
		}

		/// <summary>
		/// カラムのクリック可能設定
		/// </summary>
		bool columnClickable_ = true;
		#endregion

		/// <summary>
		/// マウスのポインタがコントロール上にある状態でボタンが押されると発生します。
		/// </summary>
		/// <param name="e">イベントの発生元に関する情報を格納している MouseEventArgs 他</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A press registers only when clicking is enabled, the left button is used and the
			// point is over a column. The repaint after base shows the pressed state.
			if ( ColumnClickable && e.Button == MouseButtons.Left ) {
				int idx;
				if ( (idx = getPosColumn(e.Location)) != -1 ) {
					pressIdx_ = idx;
					Capture = true;
				}
			}

			base.OnMouseDown( e );
			if ( pressIdx_ != -1 )
				Refresh();
		}

		/// <summary>
		/// マウスのポインタがコントロール上にある状態でボタンが解放されると発生します。
		/// </summary>
		/// <param name="e">イベントの発生元に関する情報を格納している MouseEventArgs 他</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Whether a press existed is read before it is cleared, so the pressed look is
			// repainted away even when the release is outside the column.
			bool pressed = pressIdx_ != -1;

			int idx = -1;
			if ( e.Button == MouseButtons.Left && pressIdx_ != -1 ) {
				// A click counts only when the button is released over the same column that was
				// pressed. Releasing elsewhere cancels the press.
				if ( getPosColumn(e.Location) == pressIdx_ ) {
					idx = pressIdx_;
				}
				pressIdx_ = -1;
				Capture = false;
			}

			// By now pressIdx_ is already -1, so the capture change caused by Capture = false does
			// not repaint a second time. The event is raised after base handling.
			base.OnMouseUp( e );

			if ( idx != -1 && ColumnClicked != null ) {
				ColumnClicked(
					this,
					new ColumnClickEventArgs() {
						Index = idx,
						Column = Column[idx]
					}
				);
			}

			if ( pressed )
				Refresh();
		}

		/// <summary>
		/// コントロールがマウスのキャプチャを失ったときに発生します。
		/// </summary>
		/// <param name="e">イベントデータを格納している EventArgs</param>
		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			// Losing capture while a column is pressed clears the press and repaints.
			base.OnMouseCaptureChanged(e);
			if ( pressIdx_ != -1 ) {
				pressIdx_ = -1;
				Refresh();
			}
		}

		private int getPosColumn( Point pos )
		{
			if ( Column == null ) return -1;

			if ( ClientRectangle.Contains(pos) ) {
				// Converts X by SizeRatio into the units of Size, then adds up Size + interval.
				// Example: sizes 100 and 80 with interval 5 give 0–104 → 0, 105–189 → 1, and 190
				// or more → -1. Gap pixels belong to the column before them.
				int x = (int)(pos.X / SizeRatio);
				int total = 0;
				for ( int ii = 0; ii < Column.Length; ii++ ) {
					// 最終カラム扱いの表示幅が指定されている
					if ( Column[ii].Size == -1 ) {
						return ii;
					}

					// A Size of -1 returns at once, so that column catches every point from its
					// start onward.
					total += Column[ii].Size + columnInterval_;
					if ( x < total )
						return ii;
				}
			}

			return -1;
		}

		public event EventHandler<ColumnClickEventArgs> ColumnClicked;

		/// <summary>
		/// コントロールの描画を行います。
		/// </summary>
		/// <param name="g">描画先Graphics</param>
		/// <param name="rec">描画すべき矩形</param>
		protected override void OnPaintFullImage( Graphics g, Rectangle rec )
		{
			// Painting needs a resource and a painter. Nothing is drawn before the first
			// ResourceChanged.
			if ( Resource == null || columnPainter_ == null || Column == null )
				return;

			// フォント
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

			// 描画するカラム（Rectangle）
			Rectangle columnRec = rec;

			// 各カラム分繰り返す
			int columnIdx = 0;
			// Pressed is true only for the column at pressIdx_. A stretched column ends at rec's
			// right edge, so the loop stops right after it.
			foreach ( ColumnData coldt in Column ) {
				if ( coldt.Size == -1 ) {
					columnRec.Width = rec.Width - columnRec.Left;
				}
				else {
					columnRec.Width = coldt.Size;
				}

				columnPainter_.DrawColumn(g,
					new ColumnPaintData() {
						Header = this,
						Bounds = columnRec,
						Index = columnIdx,
						Column = coldt,
						Pressed = (columnIdx == pressIdx_)
					}
				);

				columnIdx++;
				columnRec.X = columnRec.Right + columnInterval_;

				// Columns whose start would reach the right edge are not drawn.
				if ( columnRec.X >= rec.Width ) {
					break;
				}
			}

			// Any space left after the last column goes to the painter as filler, with Index -1
			// and a null Column.
			if ( columnRec.X < rec.Width ) {
				columnRec.Width = rec.Width - columnRec.X;
				columnPainter_.DrawColumn(
					g,
					new ColumnPaintData() {
						Header = this,
						Bounds = columnRec,
						Index = -1,
						Column = null,
						Pressed = false
					}
				);
			}

		}
	}
	#endregion
}
