/*
 * Implements a resource-drawn list box with PSCommand navigation, mouse selection and a scrolling
 * item area. Layout flows from resetLayout, which splits the client area into header, scrollbar
 * and item area and passes the item area to the current IItemLayout. The scrollbar's range and
 * value are kept in units scaled by SizeRatio, while ViewPosition and item rectangles use unscaled
 * units. Item changes arrive from Items through itemChanged, which is suppressed while a
 * BeginUpdate/EndUpdate block is open. Painting asks the layout for the rectangle of each visible
 * index, shifts it by the scroll position and hands it to the current IItemPainter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
    /// <summary>
    /// PlayStation のリストボックスを現すクラスです。
    /// </summary>
    [DefaultEvent("SelectionChanged")]
    [Designer(typeof(PSListBoxDesigner))]
    public partial class PSListBox : PSControl, IPSCommandReceiver
    {
        /// <summary>
        /// Three background images indexed normal, focused and view mode, as PaintBackground picks
        /// them.
        /// </summary>
        private ImageElement[] bkgndImg_;
        private Padding innerMargin_ = Padding.Empty;
        /// <summary>
        /// Padding applied inside innerMargin_ to both the item area and the scrollbar; its left
        /// and right values also narrow the header.
        /// </summary>
        private Padding itemBoundPadding_ = Padding.Empty;
        /// <summary>
        /// Item area in control coordinates. resetLayout recomputes it and hands it to the
        /// layouter.
        /// </summary>
        private Rectangle itemBounds_;
        private int selIndex_ = -1;             // 選択されている Item のインデックス
        private int hiliteIndex_ = -1;          // マウスによってハイライトされている Item のインデックス
        private ListBoxItemCollection items_;
        private int updateLock_;                // このフィールドが正の整数値を持つのは、項目リストを一度に変更する場合のみです。 UI 更新は行われません
        /// <summary>
        /// Width of the scrollbar column while the bar is visible. A resource value of 0 also
        /// switches NoScroll on.
        /// </summary>
        private int scrollBarWidth_ = 20;
        private bool noScroll_ = false;
        private bool autoHideScrollbar_ = false;

        private PSHeader header_;
        private ResControl hdrResCtrl_;
        /// <summary>
        /// Read from the header's BaseBounds when a header is assigned or frozen. While the header
        /// is shown, the item area starts this much lower.
        /// </summary>
        private int headerHeight_ = 0;
        private bool showHeader_ = true;

        private ListItemLayoutMode layoutMode_;
        private IItemLayout itemLayouter_;      // Item のレイアウトを行います。
        private IItemPainter itemPainter_;

        /// <summary>
        /// Toggled by the Select command; it has an effect only when HasViewMode is true.
        /// </summary>
        private bool viewMode_;

        /// <summary>
        /// Raised when selectItem changes the selection, but not when SelectedItemIndex is assigned
        /// directly.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Raised when the selection is confirmed by the Select command, DetectItem or a click on
        /// the already selected item. It is never raised while HasViewMode is true or while nothing
        /// is selected.
        /// </summary>
        public event EventHandler SelectionDetected;

        /// <summary>
        /// PSListBox クラスの新しいインスタンスを初期化します。
        /// </summary>
        public PSListBox()
        {
            this.DefaultResourceName = "ListBox";

            items_ = new ListBoxItemCollection(this);

            // The placeholder painter keeps the layouter usable before any resource is attached;
            // ResourceChanged swaps in the default list painter.
            this.itemPainter_ = new DummyItemPainter();
            this.layoutMode_ = ListItemLayoutMode.List;
            itemLayouter_ = new ListItemLayout();
            itemLayouter_.SetItemPainter(itemPainter_);

            InitializeComponent();
        }

        /// <summary>
        /// レイアウトモードを取得します。
        /// </summary>
        public ListItemLayoutMode LayoutMode
        {
            get
            {
                return this.layoutMode_;
            }
        }

        /// <summary>
        /// 一覧のレイアウトモードを設定します。
        /// </summary>
        /// <param name="mode">レイアウトモードを指定します。</param>
        /// <param name="painter">Item の描画を担当する Painter オブジェクトを指定します。 null の場合、レイアウトモードに応じた Painter が取得されます。</param>
        public void SetLayoutMode(ListItemLayoutMode mode, IItemPainter painter)
        {
            // When the mode is unchanged nothing happens, and the passed painter is ignored too;
            // SetItemPainter changes the painter within a mode.
            if (mode != this.layoutMode_)
            {
                switch (mode)
                {
                    case ListItemLayoutMode.List:
                        if (painter == null)
                        {
                            painter = new DefaultListItemPainter(this, this.Resource);
                        }
                        this.itemLayouter_ = new ListItemLayout();
                        break;
                    case ListItemLayoutMode.Map:
                        if (painter == null)
                        {
                            // Map mode has no default painter.
                            throw new ArgumentException();
                        }
                        this.itemLayouter_ = new MapItemLayout();
                        break;
                }

                layoutMode_ = mode;
                this.itemPainter_ = painter;
                // The painter is given to the new layouter before SetBounds, so SetBounds can call
                // the painter's Layout with the current item area.
                this.itemLayouter_.SetItemPainter(painter);
                this.itemLayouter_.SetBounds(itemBounds_);
            }
        }

        /// <summary>
        /// この <see cref="PSListBox"/> に設定されたヘッダ オブジェクトを取得または設定します。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public PSHeader Header
        {
            get
            {
                return header_;
            }
            set
            {
                // Assigning the same non-null header again does nothing. A different value
                // replaces the old header, which is removed from Controls first.
                if (header_ == null || header_ != value)
                {
                    if (header_ != null)
                    {
                        Controls.Remove(header_);
                        header_ = null;
                    }

                    header_ = value;
                    if (header_ != null)
                    {
                        if (header_.Parent != this)
                        {
                            Controls.Add(header_);
                        }

                        // A header added after this control was frozen is frozen with the same
                        // ratio, so its bounds scale along with the rest.
                        if (Freezed && !header_.Freezed)
                        {
                            header_.Freeze(SizeRatio);
                            AddFreezedObject(header_);
                        }

                        this.headerHeight_ = header_.BaseBounds.Height;
                    }

                    resetLayout();
                }
            }
        }

        /// <summary>
        /// ヘッダの表示状態を取得または設定します。
        /// </summary>
        [DefaultValue(true)]
        public bool ShowHeader
        {
            get
            {
                return showHeader_;
            }
            set
            {
                if (showHeader_ != value)
                {
                    showHeader_ = value;
                    if (header_ != null)
                    {
                        resetLayout();
                    }
                }
            }
        }

        /// <summary>
        /// このコントロールに使用する ResControl をアップデートします。 
        /// </summary>
        protected override void ResourceChanged(ResControl rc)
        {
            // The order of these names fixes the indices that PaintBackground uses.
            bkgndImg_ = rc.GetImages(new string[] { "bkgnd_nrm", "bkgnd_focus", "bkgnd_view" }, false);

            innerMargin_ = rc.Props.GetMargin("innerMargin", Padding.Empty);
            this.itemBoundPadding_ = rc.Props.GetMargin("itemBoundPadding", Padding.Empty);
            this.scrollBarWidth_ = rc.Props.GetInt("scrollBarWidth", 0);
            // NoScroll is only switched on here, never back off.
            if (scrollBarWidth_ == 0)
            {
                this.NoScroll = true;
            }


            ResControl vSc;
            if ((vSc = rc.GetSubControl("scrollBar")) != null)
            {
                this.vScrollBar.AttachResource(vSc);
            }

            this.hdrResCtrl_ = rc.GetSubControl("header");

            // レイアウトモードは DefaultListItemPainter が使いまわす ResControl を指すので、
            // 先にレイアウトモードを変更してからリソースの変更を行うと、
            // DefaultListItemPainter が使用する ResControl も副作用を受け取ってしまうので、注意してください。

            if (this.itemPainter_ is DummyItemPainter && this.layoutMode_ == ListItemLayoutMode.List)
            {
                // Only a list still on the placeholder painter in list mode gets the default
                // painter. In map mode the placeholder stays until SetItemPainter or SetLayoutMode
                // supplies a painter.
                itemPainter_ = new DefaultListItemPainter(this, rc);
                itemLayouter_.SetItemPainter(itemPainter_);
            }

            resetLayout();
        }

        /// <summary>
        /// 内容部に描画する部分の Painter を設定します。
        /// </summary>
        /// <param name="itemPainter"></param>
        public void SetItemPainter(IItemPainter itemPainter)
        {
            // A null painter means the default painter in list mode but is rejected in map mode.
            // The painter must also match the current layout, or the layouter throws
            // ArgumentException.
            if (this.layoutMode_ == ListItemLayoutMode.List)
            {
                if (itemPainter == null)
                {
                    itemPainter = new DefaultListItemPainter(this, this.Resource);
                }
            }
            else
            {
                if (itemPainter == null)
                {
                    throw new ArgumentException();
                }
            }

            this.itemPainter_ = itemPainter;
            this.itemLayouter_.SetItemPainter(itemPainter);
            resetLayout();
            Invalidate();
        }

        /// <summary>
        /// Item の表示領域を取得します。
        /// </summary>
        public Rectangle ItemAreaBounds
        {
            get
            {
                return this.itemBounds_;
            }
        }

        /// <summary>
        /// リストに登録した Item を取得します。
        /// </summary>
        [Browsable(false)]
        public ListBoxItemCollection Items
        {
            get
            {
                return items_;
            }
        }

        /// <summary>
        /// Items の一括処理を開始します。 この時点で画面更新は一時的に抑止され、 EndUpdate が呼ばれると、一括抑止が解除されるとともに
        /// Invalidate が行われます。
        /// </summary>
        public void BeginUpdate()
        {
            // Calls nest: each BeginUpdate needs one EndUpdate, and only the call that brings the
            // count back to 0 runs itemChanged. Meanwhile painting and the refreshes in
            // SelectedItemIndex and VisibleSelection are held off.
            updateLock_++;
        }

        /// <summary>
        /// 一括処理を終了し、内容の再描画を行います。
        /// </summary>
        public void EndUpdate()
        {
            if (updateLock_ == 0)
            {
                // More EndUpdate calls than BeginUpdate calls.
                throw new InvalidOperationException();
            }

            if (--updateLock_ == 0)
            {
                itemChanged();
            }
        }

        /// <summary>
        /// 画面に表示している開始位置を取得または設定します。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int ViewPosition
        {
            get
            {
                // The scrollbar works in scaled units, and dividing by SizeRatio gives unscaled
                // pixels; for example, Value 100 with ratio 2 is position 50.
                return (int)(vScrollBar.Value / SizeRatio);
            }
            set
            {
                vScrollBar.Value = (int)(value * SizeRatio);
                Invalidate();
            }
        }

        /// <summary>
        /// レイアウトモードで指定された状態で、現在収まる最小限の領域の高さを取得します。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TotalHeight
        {
            get
            {
                // Rows needed, rounded up: 7 items at 3 per row give (7+2)/3 = 3 rows, so the
                // height is h + 2*(h + v) for cell height h and vertical interval v. In list mode
                // there is one column and v is 0, so the height is the count times the row pitch.
                int hrow = (items_.Count + numHorzItems() - 1) / numHorzItems();
                if (hrow > 0)
                {
                    // 末尾要素はインターバルは不要
                    Size itmSz = itemLayouter_.ItemSize;
                    return itmSz.Height + (hrow - 1) * (itemLayouter_.ItemSize.Height + itemLayouter_.VerticalInterval);
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// 選択されている項目の、 Items におけるインデックス値を取得または設定します。
        /// インデックスなし、という状態もありえます。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int SelectedItemIndex
        {
            get
            {
                return selIndex_;
            }
            set
            {
                // Valid values run from -1 (no selection) through Count - 1. This setter neither
                // scrolls to the item nor raises SelectionChanged.
                if (value < -1 || items_.Count <= value)
                {
                    throw new ArgumentException();
                }

                selIndex_ = value;
                if (updateLock_ == 0)
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// 現在選択されている項目を取得します。 選択されている項目がない場合は null を返します。
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object SelectedItem
        {
            get
            {
                if (0 <= selIndex_ && selIndex_ < items_.Count)
                {
                    return items_[selIndex_];
                }
                return null;
            }
        }

        /// <summary>
        /// HasViewMode プロパティが有効化時に使用する IsViewMode プロパティが取得する値を取得または設定します。
        /// </summary>
        public bool HasViewMode { get; set; }

        /// <summary>
        /// View モードが有効かどうかを示す値です。
        /// </summary>
        public bool IsViewMode
        {
            get
            {
                return HasViewMode && viewMode_;
            }
        }

        /// <summary>
        /// 一覧要素が全体表示域に収まらない場合、スクロールを行わない場合は true です。
        /// </summary>
        /// <remarks>
        /// この値が false の場合、 AutoHideScrollbar プロパティの値を確認し、その値が false ならば
        /// スクロールバーは常に表示されます。
        /// そうでない場合は、そのコントロールがフォーカスを持っているときのみ表示されます。
        /// </remarks>
        [DefaultValue(false)]
        public bool NoScroll
        {
            get
            {
                return noScroll_;
            }
            set
            {
                if (noScroll_ != value)
                {
                    noScroll_ = value;
                    updateScrollVisible();
                }
            }
        }

        /// <summary>
        /// フォーカスを持たない場合に、コントロールのスクロールバーを非表示にするかどうかを示す値を取得または設定します。
        /// true の場合、スクロールバーは、コントロールがフォーカスを持っているときのみ表示されます。
        /// </summary>
        [DefaultValue(false)]
        public bool AutoHideScrollbar
        {
            get
            {
                return autoHideScrollbar_;
            }
            set
            {
                if (autoHideScrollbar_ != value)
                {
                    autoHideScrollbar_ = value;
                    updateScrollVisible();
                }
            }
        }

        /// <summary>
        /// スクロールバーの表示を更新します。
        /// </summary>
        private void updateScrollVisible()
        {
            // Skipped in the designer, where the scrollbar keeps its current visibility. A
            // relayout follows only when visibility actually changes, because the item area width
            // depends on it.
            if (!PSDebug.IsDesignMode)
            {
                bool vis = isNeedScrollVisible;
                if (vScrollBar.Visible != vis)
                {
                    vScrollBar.Visible = vis;
                    resetLayout();
                }
            }
        }

        /// <summary>
        /// スクロールバーが必要な場合は true です。
        /// </summary>
        private bool isNeedScrollVisible
        {
            get
            {
                // The bar is needed when scrolling is allowed, or when NoScroll is set but the
                // content is taller than the item area. With AutoHideScrollbar it is additionally
                // needed only while focused. Example: NoScroll true, content 300 high in an area
                // 200 high, AutoHideScrollbar false gives visible.
                return (!this.NoScroll || TotalHeight > itemBounds_.Height) && (!this.AutoHideScrollbar || this.Focused);
            }
        }

        /// <summary>
        /// カーソル移動が循環するかどうかを取得または設定します。
        /// 上下左右キー対し選択項目の一番上で、さらに上キーが押され場合など、
        /// CyclicSelection == false の場合は選択位置が移動しませんが、 CyclicSelection が true の場合、リストの
        /// 最後にカーソル移動が移ります。
        /// デフォルトは false。
        /// </summary>
        [DefaultValue(false)]
        public bool CyclicSelection { get; set; }

        /// <summary>
        /// 現在選択している項目を確定する処理を明示的に実行します。
        /// </summary>
        public void DetectItem()
        {
            detectSelection();
        }

        /// <summary>
        /// PSCommand を処理します。
        /// </summary>
        public PSCommandResult OnPSCommand(PSCommandEventArgs e)
        {
            PSCommands cmd = e.Command;

            // The toggle happens before the Selectable check, so it works even on a non-selectable
            // list. Afterwards, Select reaches detectSelection only if view mode is now on;
            // detectSelection does nothing while HasViewMode is true, and the command still
            // reports True.
            if (HasViewMode && cmd == PSCommands.Select)
            {
                viewMode_ = !viewMode_;
                Invalidate();
            }

            if (!Selectable)
            {
                return PSCommandResult.False;
            }

            if (!HasViewMode || viewMode_)
            {
                if (this.layoutMode_ == ListItemLayoutMode.List)
                {
                    switch (cmd)
                    {
                        case PSCommands.Up:
                            moveSelection(-1);
                            return PSCommandResult.True;
                        case PSCommands.Down:
                            moveSelection(+1);
                            return PSCommandResult.True;
                        case PSCommands.ListPrev:
                            // Page moves in list mode go one item less than the number of whole
                            // rows that fit: an area 100 high with a pitch of 20 fits 5 rows, so
                            // the move is 4.
                            moveSelection(-(numVisibleItems() - 1));
                            return PSCommandResult.True;
                        case PSCommands.ListNext:
                            moveSelection(+(numVisibleItems() - 1));
                            return PSCommandResult.True;
                    }
                }
                else
                {
                    switch (cmd)
                    {
                        case PSCommands.Left:
                            moveSelection(-1);
                            return PSCommandResult.True;
                        case PSCommands.Right:
                            moveSelection(+1);
                            return PSCommandResult.True;
                        case PSCommands.Up:
                            // In map mode Up and Down move one row, that is, by the column count;
                            // page moves cover a full screen of cells.
                            moveSelection(-numHorzItems());
                            return PSCommandResult.True;
                        case PSCommands.Down:
                            moveSelection(+numHorzItems());
                            return PSCommandResult.True;
                        case PSCommands.ListPrev:
                            moveSelection(-numVisibleItems());
                            return PSCommandResult.True;
                        case PSCommands.ListNext:
                            moveSelection(+numVisibleItems());
                            return PSCommandResult.True;
                    }
                }

                if (cmd == PSCommands.Select)
                {
                    detectSelection();
                    return PSCommandResult.True;
                }
            }

            return PSCommandResult.False;
        }

        protected override void OnFreezeBounds()
        {
            // The scrollbar and header are frozen together with the control, and headerHeight_ is
            // read again from the frozen header before the layout is redone.
            this.vScrollBar.Freeze(SizeRatio);
            AddFreezedObject(this.vScrollBar);

            if (header_ != null)
            {
                header_.Freeze(SizeRatio);
                AddFreezedObject(header_);
                this.headerHeight_ = header_.BaseBounds.Height;
            }
            resetLayout();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // The relative scroll position is captured before resetLayout, which sets the value
            // back to the minimum, so it can be restored afterwards: value 50 in a 0..200 range
            // gives 0.25.
            double valRate = 0;
            if (this.vScrollBar.Maximum - this.vScrollBar.Minimum > 0)
            {
                valRate = (double)vScrollBar.Value / (vScrollBar.Maximum - vScrollBar.Minimum);
            }

            resetLayout();
            resetScrollPosRange(valRate);
        }

        /// <summary>
        /// 内容の高さ、表示域が変わった場合などに、コントロール内部に配置された各部品の
        /// 配置情報を正しい値に変更するために使用します。
        /// </summary>
        public void ResetLayout()
        {
            resetLayout();
        }

        /// <summary>
        /// 子コントロールの配置を変更します。
        /// </summary>
        private void resetLayout()
        {
            // Example: a 200x166 base client rectangle with innerMargin 4 on every side gives an
            // area at (4, 4) of 192x158. After a 24-high header it starts at Y 28 with height 134.
            // The scrollbar then takes scw from the right side, and itemBoundPadding shrinks both
            // the bar and the item area.
            Rectangle areaBounds = GraphicsLib.AddMargin(BaseClientRectangle, innerMargin_);

            int scw = this.isNeedScrollVisible ? scrollBarWidth_ : 0;

            // Header の配置を行います。

            if (header_ != null && ShowHeader)
            {
                header_.BaseBounds = new Rectangle(areaBounds.X + itemBoundPadding_.Left, areaBounds.Y,
                    areaBounds.Width - scw - itemBoundPadding_.Horizontal, headerHeight_);

                areaBounds.Y += headerHeight_;
                areaBounds.Height -= headerHeight_;
            }

            vScrollBar.BaseBounds = new Rectangle(
                areaBounds.Right - scw,
                areaBounds.Top + itemBoundPadding_.Top,
                scw,
                areaBounds.Height - itemBoundPadding_.Vertical);

            this.itemBounds_ = new Rectangle(
                areaBounds.X + itemBoundPadding_.Left,
                areaBounds.Y + itemBoundPadding_.Top,
                areaBounds.Width - scw - itemBoundPadding_.Horizontal,
                areaBounds.Height - itemBoundPadding_.Vertical);

            // The layouter, and through it the painter, learn the new item area before the scroll
            // values are recomputed, because those values depend on item sizes.
            this.itemLayouter_.SetBounds(itemBounds_);

            LayoutSubObjects();

            if (header_ != null)
            {
                this.header_.Visible = this.ShowHeader;
            }
            // Every relayout resets the scroll position to the top; OnResize restores the previous
            // fraction afterwards.
            resetScrollPosRange(0);
        }

        /// <summary>
        /// 全体長に対するスクロールバーの小さな移動量、大きな移動量を設定します。
        /// 最大値および表示開始位置縮尺値はスクロールにより現在の値となります。
        /// </summary>
        /// <param name="valueRate"></param>
        private void resetScrollPosRange(double valueRate)
        {
            // SmallChange is one item pitch and LargeChange one item area, both scaled and at
            // least 1. Value is placed at the given fraction of the range: Maximum 400 and rate
            // 0.25 give (401 * 0.25) truncated to 100.
            vScrollBar.SmallChange = Math.Max(1, (int)(itemHeight * SizeRatio));
            vScrollBar.LargeChange = Math.Max(1, (int)(itemBounds_.Height * SizeRatio));
            vScrollBar.Maximum = (int)(TotalHeight * SizeRatio);
            vScrollBar.Value = vScrollBar.Minimum + (int)((vScrollBar.Maximum - vScrollBar.Minimum + 1) * valueRate);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Left)
            {
                int idx;
                // A click on the selected item confirms it, a click on any other item selects it,
                // and a click outside every item does nothing.
                if ((idx = GetItemIndexAt(e.Location)) != -1)
                {
                    if (idx == selIndex_)
                    {
                        detectSelection();
                    }
                    else
                    {
                        selectItem(idx);
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            updateHiliteItem(true);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            updateHiliteItem(true);
        }


        /// <summary>
        /// 指定された座標にある Item を取得します。
        /// </summary>
        /// <param name="at"></param>
        /// <returns></returns>
        public object GetItemAt(Point at)
        {
            int idx;
            if ((idx = GetItemIndexAt(at)) != -1)
            {
                return items_[idx];
            }
            return null;
        }

        /// <summary>
        /// 指定された座標にある Item のインデックスを取得します。
        /// </summary>
        /// <param name="at"></param>
        /// <returns></returns>
        public int GetItemIndexAt(Point at)
        {
            if (itemHeight > 0)
            {
                // The point is converted into frozen coordinates before it is compared with the
                // item area. It then moves into content coordinates by removing the area origin
                // and adding the scroll position.
                Point pos = ToFreezedPoint(at);
                if (itemBounds_.Contains(pos))
                {
                    pos.X = pos.X - itemBounds_.X;
                    pos.Y = pos.Y - itemBounds_.Y + ViewPosition;
                    int idx = itemLayouter_.PointToIndex(pos);
                    // Points in gaps, past the last column or past the last item give -1.
                    if (!(0 <= idx && idx < items_.Count))
                    {
                        return -1;
                    }
                    return idx;
                }
            }
            return -1;
        }

        /// <summary>
        /// 指定されたインデックスにある Item の領域を取得します。
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        public Rectangle GetItemBounds(int idx)
        {
            if (idx < 0 || items_.Count <= idx)
            {
                throw new ArgumentException();
            }

            // Inverse of GetItemIndexAt: the content rectangle is moved up by the scroll position
            // and into control coordinates, so it may lie outside the visible area.
            Rectangle rc = itemLayouter_.IndexToRect(idx);
            rc.Y -= this.ViewPosition;
            rc.Offset(itemBounds_.Location);
            return rc;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // One wheel notch (Delta 120) scrolls one item pitch in scaled units, and a positive
            // delta scrolls up.
            vScrollBar.Value -= (int)(itemHeight * SizeRatio * e.Delta / 120);
        }

        /// <summary>
        /// 選択項目の確定処理を行います。
        /// </summary>
        private void detectSelection()
        {
            if (!this.HasViewMode && selIndex_ != -1)
            {
                OnSelectionDetected();
            }
        }

        protected virtual void OnSelectionDetected()
        {
            if (SelectionDetected != null)
            {
                SelectionDetected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 選択を相対移動します。
        /// </summary>
        /// <param name="add"></param>
        private void moveSelection(int add)
        {
            int newIdx;

            // Wrapping happens only from exactly the first or last item; a larger step that would
            // overshoot is clamped instead. With 10 items and cyclic selection on, Up at 0 goes to
            // 9, and a page up of 4 from index 2 goes to 0. From no selection (-1), both +1 and -1
            // select index 0.
            if (this.CyclicSelection)
            {
                if (selIndex_ == 0 && add < 0)
                {
                    newIdx = items_.Count - 1;
                }
                else if (selIndex_ == items_.Count - 1 && add > 0)
                {
                    newIdx = 0;
                }
                else
                {
                    newIdx = Math.Max(0, Math.Min(selIndex_ + add, items_.Count - 1));
                }
            }
            else
            {
                newIdx = Math.Max(0, Math.Min(selIndex_ + add, items_.Count - 1));
            }

            selectItem(newIdx);
        }

        /// <summary>
        /// 指定されたインデックスのアイテムを選択状態とします。
        /// </summary>
        /// <param name="idx"></param>
        private void selectItem(int idx)
        {
            // An empty list always ends with no selection. Any other index is clamped into range,
            // so -1 is kept only when it is requested explicitly.
            if (items_.Count == 0)
            {
                idx = -1;
            }
            else if (idx != -1)
            {
                idx = Math.Max(0, Math.Min(idx, items_.Count - 1));
            }

            if (selIndex_ != idx)
            {
                selIndex_ = idx;
                // The selection is scrolled into view and repainted before SelectionChanged is
                // raised.
                VisibleSelection();
                OnSelectionChanged();
            }
        }

        protected virtual void OnSelectionChanged()
        {
            if (this.SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 選択状態にあるアイテムが表示開始位置より上にくるようにスクロールをいれます。
        /// 表示範囲内にある場合はなにもしません。
        /// </summary>
        public void VisibleSelection()
        {
            if (itemHeight > 0)
            {
                // With no selection the first item is used. Example: pitch 20 and an area 100
                // high. Item 7 spans 140..160, so at ViewPosition 0 the view scrolls to 60 and the
                // item's bottom meets the area's bottom. An item above the view is aligned to the
                // top instead.
                Rectangle rc = itemLayouter_.IndexToRect(Math.Max(0, selIndex_));

                if (rc.Top < this.ViewPosition)
                {
                    this.ViewPosition = rc.Top;
                }
                else if (rc.Bottom > this.ViewPosition + itemBounds_.Height)
                {
                    this.ViewPosition = rc.Bottom - itemBounds_.Height;
                }

                if (updateLock_ == 0)
                {
                    Refresh();
                }
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // Focus changes can show or hide the scrollbar when AutoHideScrollbar is set.
            updateScrollVisible();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            updateScrollVisible();
            base.OnLostFocus(e);
        }

        private void vScrollBar_ValueChanged(object sender, EventArgs e)
        {
            Invalidate();
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            // Painting is dropped while an update block is open; the final EndUpdate invalidates
            // afterwards.
            if (updateLock_ == 0)
            {
                base.OnPaint(e);
            }
        }

        protected override void OnPaintFullImage(Graphics g, Rectangle rec)
        {
            if (this.Resource == null || itemPainter_ == null)
            {
                return;
            }

            // First index to paint: the row at the top edge times the column count; for example,
            // pitch 20 and ViewPosition 45 give row 2.
            int itemIdx = this.numHorzItems() * (ViewPosition / itemHeight);

            // 背景描画
            if ((itemPainter_.PaintOption & PaintOption.PaintDefaultBackground) == PaintOption.PaintDefaultBackground)
            {
                PaintBackground(g);
            }
            else
            {
                BackgroundPaintData bkgndPaintData = default(BackgroundPaintData);
                bkgndPaintData.ListBox = this;
                bkgndPaintData.ItemAreaBounds = itemBounds_;

                itemPainter_.DrawBackground(g, bkgndPaintData);
            }

            // Item 描画
            Region prevRegion = g.Clip;
            bool paintHilite = (itemPainter_.PaintOption & PaintOption.ItemHilite) != 0;

            // Without PaintOverArea the loop stops after the last item; with it, the loop keeps
            // painting null-item slots. Either way it stops at the first slot whose top is at or
            // below the item area's bottom.
            while (!(((itemPainter_.PaintOption & PaintOption.PaintOverArea) == 0) && itemIdx == items_.Count))
            {
                Rectangle itemBounds = itemLayouter_.IndexToRect(itemIdx);
                itemBounds.Offset(itemBounds_.X, itemBounds_.Y - ViewPosition);

                if (itemBounds.Top >= itemBounds_.Bottom)
                {
                    break;
                }

                // Each item is clipped to its part inside the item area, so partly scrolled rows
                // do not draw over the header or the padding.
                g.SetClip(Rectangle.Intersect(itemBounds_, itemBounds));

                ItemPaintData itemPaintData = default(ItemPaintData);
                itemPaintData.ListBox = this;
                itemPaintData.Item = itemIdx < items_.Count ? items_[itemIdx] : null;
                itemPaintData.ItemBounds = itemBounds;
                itemPaintData.Index = itemIdx;
                itemPaintData.Selected = itemIdx == selIndex_;
                itemPaintData.Hilite = paintHilite && itemIdx == hiliteIndex_;

                itemPainter_.DrawItem(g, itemPaintData);

                itemIdx++;
            }

            // The clip saved before the loop is restored and then disposed.
            g.Clip = prevRegion;
            prevRegion.Dispose();

            ForegroundPaintData frgndPaintData = default(ForegroundPaintData);
            frgndPaintData.ListBox = this;
            frgndPaintData.ItemAreaBounds = itemBounds_;

            itemPainter_.DrawForeground(g, frgndPaintData);
        }

        /// <summary>
        /// 背景を描画します。
        /// </summary>
        /// <param name="g"></param>
        [SuppressMessage("Microsoft.Globalization", "CA1303:PassLiteralsAsParameters", MessageId = "System.Windows.Forms.Control.set_Text(System.String)")]
        public void PaintBackground(Graphics g)
        {
            // 内容の描画
            ImageElement imgEl = null;

            // View mode takes precedence over focus, and focus on the scrollbar counts as focus of
            // the list. A missing image means no background is drawn.
            if (this.HasViewMode && viewMode_)
            {
                imgEl = bkgndImg_[2];
            }
            else
            {
                bool focused = this.Focused || vScrollBar.Focused;
                imgEl = bkgndImg_[focused ? 1 : 0];
            }

            if (imgEl != null)
            {
                GraphicsLib.DrawImage(g, BaseClientRectangle, imgEl);
            }
        }

        /// <summary>
        /// 表示アイテムの余白を加味した高さを取得します。
        /// </summary>
        private int itemHeight
        {
            get
            {
                // Row pitch: cell height plus vertical interval; the interval is 0 in list mode.
                return itemLayouter_.ItemSize.Height + itemLayouter_.VerticalInterval;
            }
        }

        /// <summary>
        /// 表示域全体に並べられる横方向アイテム最大数を取得します。
        /// </summary>
        /// <returns></returns>
        private int numHorzItems()
        {
            if (this.layoutMode_ == ListItemLayoutMode.Map)
            {
                Size itmSz = itemLayouter_.ItemSize;
                // Guarded against a zero pitch; list mode and a zero-size grid both count as one
                // column.
                if (itmSz.Width + itemLayouter_.HorizontalInterval > 0)
                {
                    return 1 + (itemBounds_.Width - itemLayouter_.ItemSize.Width) / (itemLayouter_.ItemSize.Width + itemLayouter_.HorizontalInterval);
                }
            }

            return 1;
        }

        private int numVisibleItems()
        {
            // Columns times whole rows that fit: an area 100 high with a pitch of 30 fits 3 rows,
            // and a zero pitch gives 0.
            return numHorzItems() * (itemHeight == 0 ? 0 : itemBounds_.Height / itemHeight);
        }

        /// <summary>
        /// アイテムに変化があった場合に呼び出します。
        /// </summary>
        private void itemChanged()
        {
            if (updateLock_ == 0)
            {
                // Runs only outside update blocks. The hilite is updated without a repaint because
                // Invalidate follows. A selection past the new end moves to the last item and
                // raises SelectionChanged: with item 4 of 5 selected and two items removed, index
                // 2 is selected, and an emptied list selects -1.
                vScrollBar.Maximum = (int)(TotalHeight * SizeRatio);
                updateScrollVisible();
                updateHiliteItem(false);
                if (this.selIndex_ >= this.Items.Count)
                {
                    this.selectItem(this.Items.Count - 1);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// マウスによるハイライト Item を更新します。
        /// </summary>
        /// <param name="autoRefresh">内容に変更があった場合に自動的に再描画する場合は true。</param>
        /// <returns>Item に変更があった場合は true。</returns>
        private bool updateHiliteItem(bool autoRefresh)
        {
            // Reads the actual cursor position, so it also works when called from OnMouseLeave and
            // from item changes; the index is -1 whenever the cursor is outside the client area.
            Point cur = this.PointToClient(System.Windows.Forms.Cursor.Position);
            int idx = (ClientRectangle.Contains(cur)) ? GetItemIndexAt(cur) : -1;

            if (idx != hiliteIndex_)
            {
                this.hiliteIndex_ = idx;
                if (autoRefresh && (itemPainter_.PaintOption & PaintOption.ItemHilite) != 0)
                {
                    Refresh();
                }
                return true;
            }
            return false;
        }
    }
}
