/*
 * Provides a vertical menu that lays out, hit-tests, navigates and paints a list of PSMenuItem
 * entries for an owning IMenuPanel, styled from the StdMenu resource. AttachMenuItems wraps the
 * items and selects the first selectable one. MeasureItems must run before painting and
 * hit-testing, because it sets the image and text column widths and the total size. OnPaint stacks
 * rows with the same heights that MeasureItems and getPosItemIndex assume, so the three must stay
 * in step. Mouse and command handlers move selectIdx_ and return a MenuEventResult telling the
 * caller to repaint, close or execute; DetectItem then runs the selected item's Click handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
    /// <summary>
    /// 標準メニュータイプのメニューのインスタンスを提供する
    /// </summary>
    internal class PSStandardMenu : IPSMenu
    {
        /// <summary>
        /// 内部で持つメニュー要素情報
        /// </summary>
        private class MenuItemData
        {
            /// <summary>
            /// メニュー要素
            /// </summary>
            private PSMenuItem item_;

            /// <summary>
            /// 初期化
            /// </summary>
            /// <param name="item">メニュー要素</param>
            public MenuItemData(PSMenuItem item)
            {
                item_ = item;
            }

            /// <summary>
            /// 区切りアイテムかどうかを示します
            /// </summary>
            public bool IsSeparator
            {
                // A text of exactly "-" makes the entry a separator: it is never selectable and is
                // drawn with the separator image and separator height.
                get { return item_.Text=="-"; }
            }

            /// <summary>
            /// メニュー項目に関連付けられているイメージを取得します
            /// </summary>
            public ImageElement Image
            {
                get { return item_.Image; }
            }

            /// <summary>
            /// 表示文字列を取得します
            /// </summary>
            public string Text
            {
                get { return item_.Text; }
            }

            /// <summary>
            /// メニュー項目が使用可能かどうか
            /// </summary>
            public bool Enable
            {
                get { return item_.Enable; }
            }

            /// <summary>
            /// メニュー項目クリック動作
            /// </summary>
            public EventHandler Click
            {
                get { return item_.Click; }
            }

            /// <summary>
            /// メニュー項目描画動作
            /// </summary>
            public EventHandler<MenuItemPaintArgs> OnPaint
            {
                get { return item_.OnPaint; }
            }

            /// <summary>
            /// 外部提供用のメニュー項目
            /// </summary>
            public PSMenuItem RawItem
            {
                get { return item_; }
            }
        }

        /// <summary>
        /// 画像と文字列の間隔
        /// </summary>
        private int imageTextInterval_ = 2;

        /// <summary>
        /// オーナーのパネルのインスタンス
        /// </summary>
        private IMenuPanel ownerPanel_;

        /// <summary>
        /// このメニューがルートメニューかどうか
        /// </summary>
        private bool isRoot_;

        /// <summary>
        /// メニューの要素
        /// </summary>
        private MenuItemData[] items_;

        /// <summary>
        /// 選択されている項目のインデックス
        /// </summary>
        private int selectIdx_;

        /// <summary>
        /// メニュー全体の表示サイズ
        /// </summary>
        private Size totalSize_;

        /// <summary>
        /// メニュー要素で最大の画像のサイズ
        /// </summary>
        private Size maxImageSize_;

        /// <summary>
        /// メニュー要素で最大の文字列のサイズ
        /// </summary>
        private Size maxTextSize_;

        /// <summary>
        /// 通常状態の文字列の描画スタイル
        /// </summary>
        private daldenia.PSResourceLib.Drawing.PSFont itemFont_;

        /// <summary>
        /// 文字列の描画色
        /// 0:Enable/Normal,  1:Enable/Selected  2:Disable/Normal
        /// </summary>
        private Brush[] itemBrush_;

        /// <summary>
        /// メニュー要素の余白
        /// </summary>
        private Padding itemMargin_;

        /// <summary>
        /// メニュー要素の高さ
        /// </summary>
        private int itemHeight_;

        /// <summary>
        /// 区切り要素の高さ
        /// </summary>
        private int sepHeight_;

        /// <summary>
        /// 文字列描画オプション
        /// </summary>
        private StringFormat itemTextFmt_;

        /// <summary>
        /// 選択ハイライト画像
        /// </summary>
        private ImageElement selImage_;

        /// <summary>
        /// セパレーター画像
        /// </summary>
        private ImageElement separatorImage_;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="ownerPanel">オーナーのパネルのインスタンス</param>
        /// <param name="isRoot">メニューがルートメニュー</param>
        internal PSStandardMenu(IMenuPanel ownerPanel, bool isRoot)
        {
            ownerPanel_ = ownerPanel;
            isRoot_ = isRoot;

            // Without initialized resources, every style field stays at its default (null font and
            // images, zero heights), and OnPaint returns early in that case.
            if (PSResource.Initialized)
            {
                ResControl rc = PSResource.Instance.GetControl("StdMenu");

                // リソースから設定取得
                selImage_ = rc.GetImage("menuItem_sel");
                separatorImage_ = rc.GetImage("separator");
                itemFont_ = rc.Props.GetFont("textFont");
                itemBrush_ = rc.Props.GetBrushArray(
                    "textBrush_nrm", "textBrush_sel", "textBrush_dis");
                itemMargin_ = rc.Props.GetMargin("itemMargin");
                imageTextInterval_ = rc.Props.GetInt("imageTextInterval");
                sepHeight_ = rc.Props.GetInt("sepHeight");

                // Row height is the font height rounded up plus the vertical item margin, for
                // example ceil(13.6) + 6 = 20.
                itemHeight_ = (int)(Math.Ceiling(itemFont_.GetHeight()))
                    + itemMargin_.Vertical;

                itemTextFmt_ = new StringFormat();
                itemTextFmt_.Alignment = StringAlignment.Near;
                itemTextFmt_.LineAlignment = StringAlignment.Center;
            }
        }

        /// <summary>
        /// メニュー要素を設定する
        /// 現在入っている要素は捨てられる
        /// </summary>
        /// <param name="items">メニュー要素</param>
        internal void AttachMenuItems(PSMenuItem[] items)
        {
            // 項目をセットし、Selectableな項目を数え、最初のを選択
            int selCount = 0;
            // The previous items and selection are replaced before the check below, so when it
            // throws, the new items are already in place.
            items_ = new MenuItemData[items.Length];
            selectIdx_ = -1;
            for (int i = 0; i < items.Length; i++)
            {
                items_[i] = new MenuItemData(items[i]);
                // Selects the first selectable entry: for a separator, then a disabled item, then
                // an enabled one, selectIdx_ becomes 2. An empty array, or one with only
                // separators and disabled items, throws.
                if (isItemSelectable(items_[i]))
                {
                    if (selectIdx_ == -1)
                    {
                        selectIdx_ = i;
                    }
                    selCount++;
                }
            }
            if (selCount == 0) { throw new ArgumentException("no selectable menu item"); }
        }

        /// <summary>
        /// 描画サイズを取得する
        /// </summary>
        public Size MeasureItems(Graphics g)
        {
            // 各要素の画像サイズ、文字列サイズの最大を取得
            int sepCount = 0;
            int itemCount = 0;
            maxImageSize_ = new Size();
            maxTextSize_ = new Size();
            // Separators count only toward height; image and text widths come only from normal
            // items, measured with the menu font and rounded up.
            foreach (MenuItemData item in items_)
            {
                if (item.IsSeparator)
                {
                    sepCount++;
                }
                else
                {
                    // 画像
                    if (item.Image != null)
                    {
                        maxImageSize_.Width = Math.Max(maxImageSize_.Width, item.Image.Rect.Width);
                    }
                    // 文字
                    Size size = GraphicsLib.CeilSize(g.MeasureString(item.Text, itemFont_));
                    maxTextSize_.Width = Math.Max(maxTextSize_.Width, size.Width);

                    itemCount++;
                }
            }

            // 全体幅
            if (maxImageSize_.Width > 0)
            {
                totalSize_.Width = maxImageSize_.Width + imageTextInterval_ + maxTextSize_.Width;
            }
            else
            {
                totalSize_.Width = maxTextSize_.Width;
            }
            totalSize_.Width += itemMargin_.Horizontal;

            // 全体高さ
            Rectangle rc = new Rectangle(0, 0, totalSize_.Width, 0);
            // Heights are stacked by moving rc.Y to the previous bottom; item, separator, item
            // with itemHeight 20 and sepHeight 6 give a total height of 46.
            foreach (MenuItemData item in items_)
            {
                if (item.IsSeparator)
                {
                    rc.Height = sepHeight_;
                }
                else
                {
                    rc.Height = itemHeight_;
                }
                rc.Y = rc.Bottom;
            }
            totalSize_.Height = rc.Y;
            return totalSize_;
        }

        /// <summary>
        /// オブジェクト内にマウスが入ったイベントを処理する
        /// </summary>
        public MenuEventResult OnMouseEnter()
        {
            return MenuEventResult.DoNothing;
        }

        /// <summary>
        /// オブジェクトからマウスが離れたイベントを処理する
        /// </summary>
        public MenuEventResult OnMouseLeave()
        {
            return MenuEventResult.DoNothing;
        }

        /// <summary>
        /// マウスが動いたイベントを処理する
        /// </summary>
        public MenuEventResult OnMouseMove(MouseEventArgs args)
        {
            // selectPosItem reports true for any selectable row under the pointer, so every move
            // over such a row asks for a repaint, even when that row was already selected.
            if (selectPosItem(args.Location))
            {
                return MenuEventResult.NeedRefresh;
            }
            return MenuEventResult.DoNothing;
        }

        /// <summary>
        /// マウスボタンが押されたイベントを処理する
        /// </summary>
        public MenuEventResult OnMouseDown(MouseEventArgs args)
        {
            // 選択
            if (args.Button == MouseButtons.Left)
            {
                if (selectPosItem(args.Location))
                {
                    return MenuEventResult.NeedRefresh;
                }
            }
            return MenuEventResult.DoNothing;
        }

        /// <summary>
        /// マウスボタンが離されたイベントを処理する
        /// </summary>
        public MenuEventResult OnMouseUp(MouseEventArgs args)
        {
            // 項目実行
            if (args.Button == MouseButtons.Left)
            {
                // An item runs only when the button is released over the selected row. Since moves
                // keep the selection following the pointer, pressing on one row and releasing on
                // another runs the row under the release. Releasing over a separator, over a
                // disabled row or outside the rows does nothing.
                if (selectIdx_ != -1)
                {
                    if (getPosItemIndex(args.Location) == selectIdx_)
                    {
                        return detectSelectedItem();
                    }
                }
            }
            return MenuEventResult.DoNothing;
        }

        /// <summary>
        /// マウスの位置からメニュー項目を選択する
        /// 選択に成功＝メニュー項目があり、選択に以前のと違いがあったら、
        /// 真を返す
        /// </summary>
        /// <param name="pos">マウスの位置</param>
        /// <returns>選択変更あり</returns>
        private bool selectPosItem(Point pos)
        {
            // マウスの位置からアイテムを取得
            int i;
            // Returns true whenever a selectable row is under the point, whether or not selectItem
            // changed anything.
            if ((i = getPosItemIndex(pos)) != -1)
            {
                selectItem(i);
                return true;
            }
            return false;
        }

        /// <summary>
        /// マウスの下にあるメニュー要素を取得する
        /// </summary>
        private MenuItemData getPosItem(Point pos)
        {
            int i;
            if ((i = getPosItemIndex(pos)) != -1)
            {
                return items_[i];
            }
            return null;
        }

        /// <summary>
        /// マウスの下にあるメニュー要素のインデックスを取得する
        /// </summary>
        private int getPosItemIndex(Point pos)
        {
            // The width is derived as in MeasureItems, but only the vertical position is compared,
            // so points map to rows by Y alone.
            Rectangle rc = new Rectangle();
            if (maxImageSize_.Width > 0)
            {
                rc.Width = maxImageSize_.Width + imageTextInterval_ + maxTextSize_.Width;
            }
            else
            {
                rc.Width = maxTextSize_.Width;
            }

            for (int i = 0; i < items_.Length; i++)
            {
                MenuItemData item = items_[i];
                if (item.IsSeparator)
                {
                    rc.Height = sepHeight_;
                }
                else
                {
                    rc.Height = itemHeight_;
                }
                // A separator or disabled row under the point is skipped; later rows cannot
                // contain the same Y, so the result is then -1.
                if (rc.Top <= pos.Y && pos.Y < rc.Bottom)
                {
                    if (isItemSelectable(item))
                    {
                        return i;
                    }
                }

                rc.Y = rc.Bottom;
            }
            return -1;
        }

        /// <summary>
        /// PositiveSheetからのコマンドイベントを処理する
        /// </summary> 
        /// <param name="cmd">コマンド</param>
        public MenuEventResult OnPSCommand(PSCommands cmd)
        {
            // Cancel and Menu close the menu before any other handling.
            if (cmd == PSCommands.Cancel || cmd == PSCommands.Menu)
            {
                return MenuEventResult.CloseMenu;
            }

            switch (cmd)
            {
            case PSCommands.Left:
                // Left closes only a sub-menu, through the owner panel, and a root menu ignores
                // it; Right is accepted but changes nothing.
                if (!isRoot_)
                {
                    ownerPanel_.CloseOwn();
                }
                return MenuEventResult.DoNothing;

            case PSCommands.Right:
                return MenuEventResult.DoNothing;

            case PSCommands.Up:
                // Each move reports DoNothing when the selection stays the same, as with a single
                // selectable row, and reaches NeedRefresh only when it changed.
                if (!selectItem(findUpItem()))
                {
                    return MenuEventResult.DoNothing;
                }
                break;

            case PSCommands.Down:
                if (!selectItem(findDownItem()))
                {
                    return MenuEventResult.DoNothing;
                }
                break;

            case PSCommands.Top:
                if (!selectItem(findTopItem()))
                {
                    return MenuEventResult.DoNothing;
                }
                break;

            case PSCommands.End:
                if (!selectItem(findLastItem()))
                {
                    return MenuEventResult.DoNothing;
                }
                break;

            case PSCommands.Ok:
                return detectSelectedItem();

            // Unknown commands return Ignore so the caller can pass them on elsewhere.
            default:
                return MenuEventResult.Ignore;
            }

            return MenuEventResult.NeedRefresh;
        }

        /// <summary>
        /// 現在の選択項目より１つ上の選択可能な項目を探す
        /// 見つからない場合は、下から探す
        /// 見つからない場合は、現在の選択項目
        /// </summary>
        /// <returns>項目のインデックス</returns>
        private int findUpItem()
        {
            // Searches upward, then wraps to the bottom, stopping before the current row. With
            // selectable rows 1 and 3 of five and selectIdx_ 1, row 0 fails, then rows 4 and 3 are
            // tried, and 3 is returned.
            int i = selectIdx_;
            while ((--i) >= 0)
            {
                if (isItemSelectable(items_[i])) { return i; }
            }
            i = items_.Length - 1;
            for (; i > selectIdx_; i--)
            {
                if (isItemSelectable(items_[i])) { return i; }
            }
            return selectIdx_;
        }

        /// <summary>
        /// 現在の選択項目より１つ下の選択可能な項目を探す
        /// 見つからない場合は、上から探す
        /// 見つからない場合は、現在の選択項目
        /// </summary>
        /// <returns>項目のインデックス</returns>
        private int findDownItem()
        {
            // Mirrors findUpItem: searches downward, then wraps from the top up to the current
            // row, returning the current index when it is the only selectable row.
            int i = selectIdx_;
            while ((++i) < items_.Length)
            {
                if (isItemSelectable(items_[i])) { return i; }
            }
            i = 0;
            for (; i < selectIdx_; i++)
            {
                if (isItemSelectable(items_[i])) { return i; }
            }
            return selectIdx_;
        }

        /// <summary>
        /// 先頭から探していって最初に選択可能な項目を返す
        /// 見つからない場合は、-1
        /// </summary>
        private int findTopItem()
        {
            for (int i = 0; i < items_.Length; i++)
            {
                if (isItemSelectable(items_[i])) { return i; }
            }
            return -1;
        }

        /// <summary>
        /// 最後尾から探していって最初に選択可能な項目を返す
        /// 見つからない場合は、-1
        /// </summary>
        private int findLastItem()
        {
            for (int i = items_.Length - 1; i >= 0; i--)
            {
                if (isItemSelectable(items_[i])) { return i; }
            }
            return -1;
        }

        /// <summary>
        /// リストの項目を選択する
        /// </summary>
        /// <param name="idx">項目インデックス</param>
        /// <returns>変化＝真</returns>
        private bool selectItem(int idx)
        {
            // Only a change of index counts; callers use the result to choose between NeedRefresh
            // and DoNothing.
            if (idx != selectIdx_)
            {
                selectIdx_ = idx;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 選択できる項目かどうかを判定する
        /// </summary>
        /// <param name="mi">要素情報</param>
        /// <returns>選択できる＝真</returns>
        private bool isItemSelectable(MenuItemData mi)
        {
            return (!mi.IsSeparator) && mi.Enable;
        }

        /// <summary>
        /// 現在選択されている項目の実行処理を行う
        /// </summary>
        private MenuEventResult detectSelectedItem()
        {
            // Rechecks selectability because Enable is read live and may have changed since the
            // row was selected; the caller then executes the item through DetectItem.
            if ((0 <= selectIdx_) && (selectIdx_ < items_.Length)
                && isItemSelectable(items_[selectIdx_]))
            {
                return MenuEventResult.DetectItem;
            }
            return MenuEventResult.DoNothing;
        }

        /// <summary>
        /// The selected item; valid after a DetectItem result
        /// </summary>
        internal PSMenuItem SelectedItem
        {
            get { return items_[selectIdx_].RawItem; }
        }

        /// <summary>
        /// メニュー要素の実行処理
        /// </summary>
        public void DetectItem()
        {
            if ((0 <= selectIdx_) && (selectIdx_ < items_.Length))
            {
                MenuItemData item = items_[selectIdx_];
                if (isItemSelectable(item) && (item.Click!=null))
                {
                    // The menu passes itself as sender and the wrapped PSMenuItem in the event
                    // args; a null Click skips execution without error.
                    item.Click(this, new MenuClickEventArgs(item.RawItem));
                }
            }
        }

        /// <summary>
        /// 描画処理
        /// </summary>
        /// <param name="g">対象グラフィックス</param>
        /// <param name="rec">メニューの矩形</param>
        public void OnPaint(Graphics g, Rectangle rec)
        {
            // Nothing is drawn before resources are initialized, since fonts, brushes and images
            // would still be unset.
            if (!PSResource.Initialized)
            {
                return;
            }

            // Rows start at the top of rec and are stacked with the same heights as in
            // MeasureItems and getPosItemIndex, so painting and hit-testing agree.
            Rectangle itemRc = rec;
            for (int i = 0; i < items_.Length; i++)
            {
                MenuItemData item = items_[i];
                if (item.IsSeparator)
                {                    
                    itemRc.Height = sepHeight_;
                    
                    // 区切り線は画像から実寸を取って、中央に配置する
                    Rectangle irc = itemRc;                    
                    // Centres the separator image in its row; for example, sepHeight 8 and an
                    // image 2 high give an offset of 3.
                    irc.Height = separatorImage_.Rect.Height;
                    irc.Y = itemRc.Y + (itemRc.Height - irc.Height) / 2;

					if (item.OnPaint == null)
					{
						GraphicsLib.DrawImage(g, irc, separatorImage_);
					}
					else
					{
						// Owner-drawn separators receive the centred image rectangle, not the full
						// row, and no Status.
						item.OnPaint(this, new MenuItemPaintArgs()
						{
							Graphics = g,
							ItemBounds = irc,
							MenuItem = item.RawItem
						});
					}					
                }
                else
                {
                    itemRc.Height = itemHeight_;

                    // オーナー描画指定がなければ、規定通りに描く
                    if (item.OnPaint == null)
                    {
                        // Content sits inside the item margin, but the selection image covers the
                        // full row and is drawn whether or not the panel has focus.
                        Rectangle itemImgRc = GraphicsLib.AddMargin(itemRc, itemMargin_);
                        Rectangle textRc = itemImgRc;

                        if (i == selectIdx_)
                        {
                            GraphicsLib.DrawImage(g, itemRc, selImage_);
                        }

                        // 画像の描画
                        if (maxImageSize_.Width > 0)
                        {
                            // The image column is as wide as the widest image for every row, so
                            // text in rows without an image still starts at the same X; each image
                            // is fitted into the column by CalcFitRectangle.
                            Rectangle imgRc = itemImgRc;
                            imgRc.Width = maxImageSize_.Width;
                            if (item.Image != null)
                            {
                                g.DrawImage(item.Image.Image,
                                    GraphicsLib.CalcFitRectangle(imgRc, item.Image.Rect),
                                    item.Image.Rect, GraphicsUnit.Pixel);
                            }

                            textRc.X += maxImageSize_.Width + imageTextInterval_;
                            textRc.Width -= maxImageSize_.Width + imageTextInterval_;
                        }

                        // Disabled wins; the selected brush needs both the selected row and a
                        // focused panel; otherwise the normal brush is used, indexed per the
                        // itemBrush_ layout.
                        Brush brushType;
                        if (!item.Enable)
                        {
                            brushType = itemBrush_[2];
                        }
                        else if (selectIdx_ == i && ownerPanel_.Focused)
                        {
                            brushType = itemBrush_[1];
                        }
                        else
                        {
                            brushType = itemBrush_[0];
                        }
                        g.DrawString(item.Text, itemFont_, brushType, textRc, itemTextFmt_);
                    }
                    else
                    {
                        // オーナー描画指定があるなら、それに状態を伝える
                        PSMenuItemStatus status;
                        // Owner-drawn rows get Status from the same rules as the brush choice,
                        // plus the full row rectangle without margins.
                        if (!item.Enable)
                        {
                            status = PSMenuItemStatus.Disable;
                        }
                        else if (selectIdx_ == i && ownerPanel_.Focused)
                        {
                            status = PSMenuItemStatus.Selected;
                        }
                        else
                        {
                            status = PSMenuItemStatus.None;
                        }

                        item.OnPaint(this, new MenuItemPaintArgs()
                        {
                            Graphics = g,                            
                            ItemBounds = itemRc,
                            MenuItem = item.RawItem,
                            Status = status
                        });
                    }
                }
                // Advances to the next row using the height just set for this one.
                itemRc.Y = itemRc.Bottom;
            }
        }
    }
}
