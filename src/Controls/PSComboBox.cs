/*
 * Implements a skinned combo box whose look comes from images and brushes in a ResControl, drawn
 * in one of five states: normal, highlighted, focused, pressed or disabled. The selected item is
 * drawn as an optional image plus text in the left area, with a button image at the right. A left
 * click or an Ok command opens the FormMenuList pop-up. Its ItemSelected event updates the
 * selection and raises SelectedItemChanged; its MenuClosed event clears the pressed state,
 * repaints, records the close time and disposes the pop-up. The nearest parent implementing
 * IMenuWindowNotify is told when the menu opens and closes, and BeginUpdate/EndUpdate suppress
 * painting while nested calls are open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using daldenia.PSResourceLib.Drawing;
using System.Drawing.Text;

namespace daldenia.PSResourceLib.Controls
{
    /// <summary>
    /// ListBoxを格納できるコンボボックスを提供します。
    /// </summary>
    [DefaultEvent("SelectedItemChanged")]
    public partial class PSComboBox : PSControl, IPSCommandReceiver
    {
        /// <summary>
        /// ComboBoxの項目のコレクションを提供する。
        /// </summary>
        public class ComboBoxItemCollection : List<ComboBoxItemData>
        {
            /// <summary>
            /// 初期化
            /// </summary>
            public ComboBoxItemCollection()
            {
            }

            /// <summary>
            /// 指定した初期文字列を使用してComboBoxItemDataを作成し、コレクションに追加します。
            /// </summary>
            public void Add(string text)
            {
                Add(new ComboBoxItemData(text));
            }

            /// <summary>
            /// 指定した初期文字列と付加情報を使用してComboBoxItemDataを作成し、コレクションに追加します。
            /// </summary>
            public void Add(string text, object tag)
            {
                Add(new ComboBoxItemData(text, tag));
            }
        }

        /// <summary>
        /// ComboBoxの各要素の情報を提供する。
        /// </summary>
        public class ComboBoxItemData
        {
            /// <summary>
            /// 表示文字列を取り出します。
            /// </summary>
            public string Text;

            /// <summary>
            /// アイテムのイメージを取り出します。
            /// </summary>
            public ImageElement Image;

            /// <summary>
            /// 任意のオブジェクトのポインタを取り出します。
            /// </summary>
            public object Tag;

            /// <summary>
            ///  初期化します。
            /// </summary>
            public ComboBoxItemData()
            {
                //ここでは、何も記述しない。
            }

            /// <summary>
            /// 表示文字列を指定してComboBoxItemDataを初期化します。
            /// </summary>
            public ComboBoxItemData(string text)
            {
                Text = text;
            }

            /// <summary>
            /// 表示文字列と付加情報を指定してComboBoxItemDataを初期化します。
            /// </summary> 
            public ComboBoxItemData(string text, object tag)
            {
                Text = text;
                Tag = tag;
            }

            /// <summary>
            /// 表示文字列を返します。
            /// </summary>
            public override string ToString()
            {
                // String conversion of an item yields its display text, which may be null for an
                // item built with the parameterless constructor.
                return Text;
            }
        }

        /// <summary>
        /// コンボボックスを初期化します。
        /// </summary>
        public PSComboBox()
        {
            // NeedHilite is turned on here; Hilite selects drawing mode 1 in OnPaintFullImage.
            DefaultResourceName = "ComboBox";
            SetControlOption(PSControlOption.NeedHilite, true);
        }

        /// <summary>
        /// リソースを読み取る段階で呼ばれます。
        /// </summary>
        /// <param name="rc">画像のみを格納したリソース</param>
        protected override void ResourceChanged(ResControl rc)
        {
            // Image slots are indexed by drawing mode (0 normal, 1 highlighted, 2 focused, 3
            // pressed, 4 disabled), matching the mode chosen in OnPaintFullImage.
            bkgndImgs_ = rc.GetImages(new string[] { "bkgnd_nrm", "bkgnd_hil", "bkgnd_focus", "bkgnd_prs", "bkgnd_dis" }, false);
            // Only the normal image is required. Missing ones fall back in order: focused and
            // pressed reuse the highlighted image, which may itself already be the normal one, and
            // disabled reuses normal.
            if (bkgndImgs_[0] == null)
            {
                throw new ResourceException(rc.ID + "  bkgnd_nrm not found");
            }
            if (bkgndImgs_[1] == null) { bkgndImgs_[1] = bkgndImgs_[0]; }
            if (bkgndImgs_[2] == null) { bkgndImgs_[2] = bkgndImgs_[1]; }
            if (bkgndImgs_[3] == null) { bkgndImgs_[3] = bkgndImgs_[1]; }
            if (bkgndImgs_[4] == null) { bkgndImgs_[4] = bkgndImgs_[0]; }

            // Button images use the same slot order and the same fallbacks as the background
            // images.
            buttonImgs_ = rc.GetImages("but_nrm", "but_hil", "but_focus", "but_prs", "but_dis");
            if (buttonImgs_[0] == null)
            {
                throw new ResourceException(rc.ID + "  but_nrm not found");
            }
            if (buttonImgs_[1] == null) { buttonImgs_[1] = buttonImgs_[0]; }
            if (buttonImgs_[2] == null) { buttonImgs_[2] = buttonImgs_[1]; }
            if (buttonImgs_[3] == null) { buttonImgs_[3] = buttonImgs_[1]; }
            if (buttonImgs_[4] == null) { buttonImgs_[4] = buttonImgs_[0]; }

            // Text brushes use the same five-slot order but get no fallback here.
            textBrushes_ = rc.Props.GetBrushArray(
                "textBrush_nrm", "textBrush_hil", "textBrush_focus", 
                "textBrush_prs", "textBrush_dis");
            textMargin_ = rc.Props.GetMargin("textMargin");
            // FormMenuList reads listOffset_ to adjust the pop-up rectangle after placing it.
            listOffset_ = rc.Props.GetMargin("listOffset");
        }

        /// <summary>
        /// コンボボックスの背景の描画対象とする画像群
        /// </summary>
        private ImageElement[] bkgndImgs_;

        /// <summary>
        /// ボタンの描画対象とする画像群
        /// </summary>
        private ImageElement[] buttonImgs_;

        /// <summary>
        /// 文字列の色群
        /// </summary>
        private Brush[] textBrushes_;

        /// <summary>
        /// 文字列の余白
        /// </summary>
        private Padding textMargin_;

        /// <summary>
        /// メニューリストの座標調整
        /// </summary>
        private Padding listOffset_;

        /// <summary>
        /// 描画更新禁止の数（BeginUpdate or EndUpdate の呼び出し）
        /// </summary>
        private int updateLock_;

        /// <summary>
        /// 選択項目の画像を表示するかどうか
        /// </summary>
        private bool showImage_;

        /// <summary>
        /// 描画の更新を停止します。
        /// </summary>
        public void BeginUpdate()
        {
            // Each call must be matched by EndUpdate; painting stays suppressed while the count is
            // above zero.
            updateLock_++;
        }

        /// <summary>
        /// 描画を更新を再開します。
        /// </summary>
        public void EndUpdate()
        {
            // An unbalanced EndUpdate throws. Only the call that brings the count back to zero
            // invalidates: Begin, Begin, End leaves painting off, and the second End repaints.
            if (updateLock_ == 0)
            {
                throw new InvalidOperationException();
            }
            if (--updateLock_ == 0)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// ComboBoxの要素のリストを取得します。
        /// </summary>
        public ComboBoxItemCollection Items
        {
            get { return itemColl_; }
        }
        private ComboBoxItemCollection itemColl_ = new ComboBoxItemCollection();

        /// <summary>
        /// ComboBoxで現在選択されているアイテムを取得します。
        /// </summary>
        [Browsable(false)]
        public ComboBoxItemData SelectedItem
        {
            get { return selItem_; }
            set
            {
                selItem_ = value;
                // Refresh repaints at once so the new text appears; this setter does not raise
                // SelectedItemChanged.
                Refresh();
            }
        }

        /// <summary>
        /// ComboBoxで現在選択されているアイテムのインデックスを取得します。
        /// </summary>
        [Browsable(false)]
        public int SelectedItemIndex
        {
            get
            {
                // IndexOf also yields -1 when the selected item has since been removed from Items.
                return selItem_ == null ? -1 : Items.IndexOf(selItem_);
            }
            set
            {
                // Accepted values run from -1 (no selection) to Count-1; with 3 items, for
                // example, both 3 and -2 throw.
                if (value < -1 || Items.Count <= value)
                {
                    throw new ArgumentException();
                }
                selItem_ = (value == -1) ? null : Items[value];
            }
        }

        /// <summary>
        /// コントロールが有する選択状態を示します
        /// </summary>
        private ComboBoxItemData selItem_;

        /// <summary>
        /// コマンドを処理します
        /// </summary>
        /// <param name="e">コマンド</param>
        public PSCommandResult OnPSCommand(PSCommandEventArgs e)
        {
            // Only Ok is handled, by opening the list; other commands return Ignore so the caller
            // can handle them elsewhere.
            switch (e.Command)
            {
                case PSCommands.Ok:
                    showList();
                    return PSCommandResult.Processed;
                default:
                    return PSCommandResult.Ignore;
            }
        }

        /// <summary>
        /// コンボボックスが選択されました。
        /// </summary>
        [Category("PropertyChanged")]
        public event EventHandler SelectedItemChanged;

        /// <summary>
        /// マウスのボタンが押された時の処理
        /// </summary>
        /// <param name="e">押されたボタンの情報</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // メニューを閉じ直後じゃないなら出す
                if (Environment.TickCount - lastMenuCloseTime_ >= 100)
                {
                    showList();
                }
            }
        }

        /// <summary>
        /// リストメニューを閉じた時間
        /// </summary>
        private int lastMenuCloseTime_ = Environment.TickCount - 100;

        /// <summary>
        /// コントロールを描画します。
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // While an update lock is held, painting is skipped entirely; EndUpdate invalidates
            // once the last lock is released.
            if (updateLock_ == 0)
            {
                base.OnPaint(e);
            }
        }

        /// <summary>
        /// 押下されているかどうか
        /// </summary>
        private bool press_ = false;

        /// <summary>
        /// コントロールを描画します。
        /// </summary>
        /// <param name="g">合成前画像(全体)を描くグラフィックスオブジェクト</param>
        /// <param name="rec">描画矩形</param>
        protected override void OnPaintFullImage(Graphics g, Rectangle rec)
        {
            // 描画モードを取得する
            int mode;
            // State priority is disabled, then pressed, focused, highlighted and normal; the
            // resulting number indexes the image and brush arrays.
            if (!Enabled)
            {
                mode = 4;
            }
            else if (press_)
            {
                mode = 3;
            }
            else if (Focused)
            {
                mode = 2;
            }
            else if (Hilite)
            {
                mode = 1;
            }
            else
            {
                mode = 0;
            }

            // 背景背景を描画(上に文字を描くので先に背景を描かないといけないよ)
            GraphicsLib.DrawImage(g, textBounds, bkgndImgs_[mode]);
            GraphicsLib.DrawImage(g, buttonBounds, buttonImgs_[mode]);
            if (selItem_ != null)
            {
                string str = selItem_.Text;
                Rectangle rc = GraphicsLib.AddMargin(textBounds, textMargin_);

                // 選択されているアイテムの名前を表示
                if (showImage_)
                {
                    // With showImage_ set, a square as tall as the text area holds the item image.
                    // The text is shifted by that width plus 2 even when the item has no image,
                    // keeping texts aligned; a 20-pixel-high area starts the text 22 pixels
                    // further right.
                    Size sz = new Size(rc.Height, rc.Height);
                    if (selItem_.Image != null)
                    {
                        Rectangle irc = rc;
                        irc.Y = rc.Top + (rc.Height - sz.Height) / 2;
                        irc.Size = sz;
                        GraphicsLib.DrawImage(g, irc, selItem_.Image);
                    }
                    rc.X += sz.Width + 2;
                    rc.Width -= sz.Width + 2;
                }
                if (Font != null && !String.IsNullOrEmpty(str))
                {
                    // Clipping to the text area keeps long text from drawing over the button.
                    using (new GraphicsLib.ClipRegionHolder(g, rc))
                    {
                        g.DrawString(str, Font, textBrushes_[mode], rc, GraphicsLib.StringFormats.MiddleLeft);
                    }
                }
            }
        }

        /// <summary>
        /// テキスト表示部分の矩形
        /// </summary>
        private Rectangle textBounds
        {
            get
            {
                // The text area is the whole control minus the width of the normal button image at
                // the right. For example, width 120 and a 20-wide button image give text from 0 to
                // 100 and the button from 100 to 120.
                Rectangle rc = new Rectangle(Point.Empty, BaseBounds.Size);
                rc.Width -= buttonImgs_[0].Rect.Width;
                return rc;
            }
        }

        /// <summary>
        /// ボタンの矩形
        /// </summary>
        private Rectangle buttonBounds
        {
            get
            {
                // Uses the same button width that textBounds subtracts, so the two areas tile the
                // control without overlap.
                Rectangle rc = new Rectangle(Point.Empty, BaseBounds.Size);
                rc.X = rc.Right - buttonImgs_[0].Rect.Width;
                rc.Width = buttonImgs_[0].Rect.Width;
                return rc;
            }
        }

        /// <summary>
        /// リストを表示
        /// </summary>
        private void showList()
        {
            // Nothing opens without items or a sized font. press_ is set and painted synchronously
            // before the pop-up appears, and it stays set until menuClosed runs.
            if (Items.Count > 0 && SizedFont != null)
            {
                press_ = true;
                Refresh();                
                showFormMenuList();
            }
        }

        /// <summary>
        /// 表示中のフォーム
        /// </summary>
        private FormMenuList menuForm_;

        /// <summary>
        /// メニューリストをフォームで表示
        /// </summary>
        private void showFormMenuList()
        {
            if (SizedFont == null)
            {
                return;
            }

            // Handlers are attached before Show. Show is modeless and returns at once, so the
            // selection arrives later through ItemSelected and MenuClosed.
            menuForm_ = new FormMenuList(this);
            menuForm_.MenuClosed   += (s, e) => { menuClosed(); };
            menuForm_.ItemSelected += (s, e) => { menuItemSelected(e.SelectedItem); };
            // The current index, or -1 when nothing is selected, preselects the matching row in
            // the pop-up.
            menuForm_.SelectedItemIndex = SelectedItemIndex;

            // メニュー表示中を入れる
            Control p;
            // Only the nearest ancestor implementing IMenuWindowNotify is told; menuClosed walks
            // the same chain, so that ancestor gets the matching MenuClosed call.
            for (p = Parent; p != null; p = p.Parent)
            {
                if (p is IMenuWindowNotify)
                {
                    (p as IMenuWindowNotify).MenuOpening();
                    break;
                }
            }
            menuForm_.Show();
        }

        /// <summary>
        /// システムメニューを利用してメニューリストを表示
        /// </summary>
        private void showSystemMenuList()
        {
            // Builds an alternative pop-up from a ContextMenuStrip. Each entry's Tag holds its
            // ComboBoxItemData so a click maps back to the combo item, and the menu opens just
            // below the control.
            if (Items.Count == 0)
            {
                return;
            }
            daldenia.PSResourceLib.Drawing.PSFont fnt = SizedFont;
            if (fnt == null)
            {
                return;
            }
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Font = fnt;
            menu.Closed += (s, e) => { menuClosed(); };
            menu.ItemClicked += (s, e) => { menuItemSelected((ComboBoxItemData)e.ClickedItem.Tag); };
            foreach (var item in Items)
            {
                ToolStripMenuItem mi = new ToolStripMenuItem();
                mi.Text = item.Text;
                mi.Tag = item;
                mi.Font = fnt;
                if (item == selItem_)
                {
                    mi.Select();
                }
                menu.Items.Add(mi);
            }
            menu.Show(this, new Point(0, Height));
        }

        /// <summary>
        /// メニューが閉じられたときの処理
        /// </summary>
        private void menuClosed()
        {
            // Clearing press_ and repainting here also shows any selection made just before the
            // pop-up closed; the close time feeds the 100 ms guard in OnMouseDown.
            press_ = false;
            Refresh();
            lastMenuCloseTime_ = Environment.TickCount;

            // メニュー表示中をやめる
            Control p;
            for (p = Parent; p != null; p = p.Parent)
            {
                if (p is IMenuWindowNotify)
                {
                    (p as IMenuWindowNotify).MenuClosed();
                    break;
                }
            }

            // 表示中フォーム解放
            if (menuForm_ != null)
            {
                // A new pop-up is created for each opening and disposed when it closes.
                menuForm_.Dispose();
            }
        }

        /// <summary>
        /// メニュー項目選択を処理
        /// </summary>
        /// <param name="item">項目</param>
        private void menuItemSelected(ComboBoxItemData item)
        {
            // The field is set directly with no repaint; on the FormMenuList path the repaint
            // comes from menuClosed, which runs after this when the form closes.
            selItem_ = item;
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, EventArgs.Empty);
            }
        }        

        /// <summary>
        /// コンボボックスで使用するシステムメニューの項目描画
        /// </summary>
        internal class ComboBoxItemRenderer : ToolStripRenderer
        {
            private StringFormat strFmt_;
            internal ComboBoxItemRenderer()
            {
                // Text is left-aligned, vertically centred, single-line and untrimmed;
                // HotkeyPrefix.None draws '&' literally instead of as a mnemonic underline.
                strFmt_ = new StringFormat();
                strFmt_.Alignment = StringAlignment.Near;
                strFmt_.LineAlignment = StringAlignment.Center;
                strFmt_.HotkeyPrefix = HotkeyPrefix.None;
                strFmt_.Trimming = StringTrimming.None;
                strFmt_.FormatFlags = StringFormatFlags.NoWrap;
            }

            /// <summary>
            /// メニュー項目の背景描画
            /// </summary>
            protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
            {   
                base.OnRenderMenuItemBackground(e);

                if (e.Item.Selected)
                {
                    // The item's Graphics uses item coordinates, so the bounds are moved to the
                    // origin before the selected item is filled with the system highlight.
                    Rectangle rc = e.Item.Bounds;
                    rc.X = rc.Y = 0;
                    e.Graphics.FillRectangle(SystemBrushes.MenuHighlight, rc);
                }
            }

            /// <summary>
            /// 項目文字列の描画
            /// </summary>
            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
            {
                Graphics g = e.Graphics;
                // Text is drawn with anti-aliasing and the format above instead of the default
                // ToolStrip text rendering.
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                using (Brush brush = new SolidBrush(e.TextColor))
                {
                    g.DrawString(e.Text, e.TextFont, brush, e.TextRectangle, strFmt_);
                }
            }
        }
    }
}
