/*
 * Defines the item model and the layout and drawing plug-ins behind PSListBox. The item collection
 * wraps a List<object> and reports each change back to the owning list box, which then recomputes
 * its scroll range and redraws. An IItemLayout converts between item indices and rectangles in
 * unscrolled content coordinates: one row per item in list mode, or a wrapped grid in map mode. It
 * takes its sizes from the IItemPainter it is given, so SetItemPainter must come before any size
 * query. Painters receive per-item, background and foreground paint data from the list box.
 * DefaultListItemPainter draws selection and hilite backdrops and passes text or column content to
 * ItemContentPainter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
    partial class PSListBox
    {
        /// <summary>
        /// 列ベースで表示されるオブジェクトに指定できるインターフェイスです。
        /// </summary>
        public interface IColumnItem
        {
            /// <summary>
            /// Returns the value for column n. ItemContentPainter draws a string or Image result in
            /// the header column with that index and skips anything else, including null.
            /// </summary>
            object GetAt(int n);
        }


        /// <summary>
        /// リストボックスの内容部の描画方法を現すインターフェイスです。
        /// </summary>
        public interface IItemPainter
        {
            /// <summary>
            /// 描画に関する属性を取得します。
            /// </summary>
            PaintOption PaintOption { get; }

            /// <summary>
            /// 表示域の変更時に再配置を行うために使用します。
            /// </summary>
            void Layout(Rectangle viewRec);

            /// <summary>
            /// 背景部の描画方法を行います。
            /// </summary>
            /// <param name="g"></param>
            /// <param name="paintData"></param>
            void DrawBackground(Graphics g, BackgroundPaintData paintData);

            /// <summary>
            /// 前景部の描画方法を行います。
            /// </summary>
            /// <param name="g"></param>
            /// <param name="paintData"></param>
            void DrawForeground(Graphics g, ForegroundPaintData paintData);

            /// <summary>
            /// 項目部の描画方法を行います。
            /// </summary>
            /// <param name="g"></param>
            /// <param name="paintData"></param>
            void DrawItem(Graphics g, ItemPaintData paintData);
        }

        /// <summary>
        /// Painter for list mode; ListItemLayout rejects any other kind with ArgumentException.
        /// </summary>
        public interface IListItemPainter : IItemPainter
        {
            /// <summary>
            /// Full pitch of one row in pixels with spacing included, because the list layout adds
            /// no vertical interval of its own. The list box divides by this value, so it should be
            /// positive.
            /// </summary>
            int ItemHeight { get; }
        }

        /// <summary>
        /// Painter for map (grid) mode, required by MapItemLayout.
        /// </summary>
        public interface IMapItemPainter : IItemPainter
        {
            Size ItemSize { get; }
            /// <summary>
            /// Gap between neighbouring cells, Width horizontally and Height vertically. It is
            /// counted only between cells, not after the last column, and TotalHeight leaves it off
            /// the last row.
            /// </summary>
            Size ItemInterval { get; }
        }

        /// <summary>
        /// Converts between item indices and rectangles in content coordinates. These start at the
        /// item area's top-left corner and ignore scrolling.
        /// </summary>
        private interface IItemLayout
        {
            void SetItemPainter(IItemPainter painter);
            void SetBounds(Rectangle rec);
            Size ItemSize { get; }
            int VerticalInterval { get; }
            int HorizontalInterval { get; }
            /// <summary>
            /// Takes a point already shifted into content coordinates with the scroll offset added.
            /// It may return -1 or an index beyond the item count, so the caller range-checks the
            /// result.
            /// </summary>
            int PointToIndex(Point pos);
            /// <summary>
            /// Returns the cell for any index, including indices past the last item, in unscrolled
            /// content coordinates.
            /// </summary>
            Rectangle IndexToRect(int idx);
        }


        /// <summary>
        /// 描画に関する属性を現す定数です。
        /// </summary>
        [Flags]
        public enum PaintOption
        {
            /// <summary>
            /// When set, the list box paints its own background and does not call DrawBackground.
            /// </summary>
            PaintDefaultBackground = 1,
            /// <summary>
            /// When set, the paint loop continues past the last item with null items until the
            /// slots reach the bottom of the item area.
            /// </summary>
            PaintOverArea = 2,
            /// <summary>
            /// When set, the list box tracks the item under the mouse, sets Hilite for it and
            /// refreshes when that item changes.
            /// </summary>
            ItemHilite = 4
        }

        /// <summary>
        /// Item 部の描画に使用するオブジェクトです。
        /// </summary>
        public struct ItemPaintData
        {
            public PSListBox ListBox;
            /// <summary>
            /// Null for the empty slots painted past the end under PaintOverArea.
            /// </summary>
            public Object Item;
            /// <summary>
            /// Already offset into control coordinates, with the scroll position subtracted.
            /// </summary>
            public Rectangle ItemBounds;
            public int Index;
            public bool Selected;
            /// <summary>
            /// True only if the painter's PaintOption includes ItemHilite.
            /// </summary>
            public bool Hilite;
        }

        /// <summary>
        /// 背景を描画する場合に渡されるオブジェクトです。
        /// </summary>
        public struct BackgroundPaintData
        {
            public PSListBox ListBox;
            /// <summary>
            /// The item area inside the margins, header and scrollbar, not the whole control.
            /// </summary>
            public Rectangle ItemAreaBounds;
        }

        /// <summary>
        /// 前景部を描画する場合に渡されるオブジェクトです。
        /// </summary>
        public struct ForegroundPaintData
        {
            public PSListBox ListBox;
            public Rectangle ItemAreaBounds;
        }

        public enum ListItemLayoutMode
        {
            List,
            Map
        }

        /// <summary>
        /// Placeholder painter that draws nothing. It is used until a resource supplies a real
        /// painter, so the layouter always has one, and its height of 1 keeps the list row pitch
        /// positive.
        /// </summary>
        private class DummyItemPainter : IListItemPainter, IMapItemPainter
        {
            public DummyItemPainter() { }
            #region IItemPainter メンバ

            public PaintOption PaintOption
            {
                get { return 0; }
            }

            public int ItemHeight
            {
                get { return 1; }
            }
            public Size ItemSize
            {
                get
                {
                    return new Size(1, 1);
                }
            }

            public Size ItemInterval
            {
                get { return Size.Empty; }
            }

            public void Layout(Rectangle viewRec) { }

            public void DrawBackground(Graphics g, BackgroundPaintData paintData) { }

            public void DrawForeground(Graphics g, ForegroundPaintData paintData) { }

            public void DrawItem(Graphics g, ItemPaintData paintData) { }

            #endregion
        }

        /// <summary>
        /// 一部の描画メソッドを継承した Painter を作るのに適しています。
        /// </summary>
        public abstract class ItemPainterBase : IListItemPainter
        {
            public abstract int ItemHeight { get; }
            public abstract void DrawItem(Graphics g, ItemPaintData paintData);

            #region IItemPainter メンバ

            public virtual PaintOption PaintOption
            {
                get { return 0; }
            }

            public virtual void Layout(Rectangle viewRec) { }

            public virtual void DrawBackground(Graphics g, BackgroundPaintData paintData) { }

            public virtual void DrawForeground(Graphics g, ForegroundPaintData paintData) { }

            #endregion
        }

        /// <summary>
        /// Each mutating member forwards to the owning list box's itemChanged. That call does
        /// nothing while a BeginUpdate block is open; otherwise it updates the scroll range, clamps
        /// the selection and invalidates.
        /// </summary>
        public class ListBoxItemCollection : IList<object>
        {
            private PSListBox parent_;
            private List<object> items_ = new List<object>();

            public ListBoxItemCollection(PSListBox parent)
            {
                parent_ = parent;
            }

            #region IList<object> メンバ

            public void Add(object item)
            {
                items_.Add(item);
                itemChanged();
            }

            /// <summary>
            /// Notifies once after all elements are added rather than once per element, so adding
            /// 100 elements causes one update.
            /// </summary>
            public void AddRange(IEnumerable e)
            {
                foreach (object o in e)
                {
                    items_.Add(o);
                }
                itemChanged();
            }

            public void Clear()
            {
                items_.Clear();
                itemChanged();
            }

            public bool Contains(object item)
            {
                return items_.Contains(item);
            }

            public void CopyTo(object[] array, int arrayIndex)
            {
                items_.CopyTo(array, arrayIndex);
            }

            public int Count
            {
                get { return items_.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            /// <summary>
            /// Only a successful removal notifies the list box.
            /// </summary>
            public bool Remove(object item)
            {
                if (items_.Remove(item))
                {
                    itemChanged();
                    return true;
                }
                return false;
            }

            #endregion

            #region IEnumerable<object> メンバ

            public IEnumerator<object> GetEnumerator()
            {
                return items_.GetEnumerator();
            }

            #endregion

            #region IEnumerable メンバ

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return items_.GetEnumerator();
            }

            #endregion

            #region IList<object> メンバ

            public int IndexOf(object item)
            {
                return items_.IndexOf(item);
            }

            public void Insert(int index, object item)
            {
                items_.Insert(index, item);
                itemChanged();
            }

            public void RemoveAt(int index)
            {
                items_.RemoveAt(index);
                itemChanged();
            }

            public object this[int index]
            {
                get
                {
                    return items_[index];
                }
                set
                {
                    items_[index] = value;
                    itemChanged();
                }
            }

            #endregion

            private void itemChanged()
            {
                parent_.itemChanged();
            }
        }

        public class ColumnItem : IColumnItem
        {
            /// <summary>
            /// Fixed-length storage. SetAt and the indexer setter write in place and never grow it,
            /// so the valid indices are those of the array given to the constructor.
            /// </summary>
            private object[] objs_;


            public ColumnItem()
            {
                objs_ = new object[0];
            }

            public ColumnItem(object[] objs)
            {
                // Array.Clone makes a shallow copy, so later changes to the caller's array do not
                // reach this item, while the element objects themselves are still shared.
                objs_ = (object[])objs.Clone();
            }

            public object GetAt(int n)
            {
                // Out-of-range indices and null entries both yield null here. GetTextAt and SetAt
                // index the array directly instead.
                if (0 <= n && n < objs_.Length)
                {
                    if (objs_[n] != null)
                    {
                        return objs_[n];
                    }
                }
                return null;
            }

            public object Tag { get; set; }

            public object this[int at]
            {
                get
                {
                    return this.GetAt(at);
                }
                set
                {
                    SetAt(at, value);
                }
            }

            public void SetAt(int at, object obj)
            {
                this.objs_[at] = obj;
            }

            public string GetTextAt(int at)
            {
                return this.objs_[at].ToString();
            }

            public void SetTextAt(int at, string text)
            {
                this.objs_[at] = text;
            }
        }



        private class ListItemLayout : IItemLayout
        {
            private IListItemPainter itemPainter_;
            private Rectangle bounds_;
            private Size itemSize_;

            public ListItemLayout()
            {
            }

            #region IItemLayout メンバ

            /// <summary>
            /// Accepts only list painters and recomputes the item size from the current bounds. A
            /// painter set before the first SetBounds gets a width of 0 until bounds arrive.
            /// </summary>
            public void SetItemPainter(IItemPainter painter)
            {
                if (!(painter is IListItemPainter))
                {
                    throw new ArgumentException();
                }
                itemPainter_ = (IListItemPainter)painter;
                updateItemInfo();
            }

            /// <summary>
            /// Lets the painter lay itself out first and then rederives the item size, so an
            /// ItemHeight that depends on the new bounds is picked up.
            /// </summary>
            public void SetBounds(Rectangle rec)
            {
                bounds_ = rec;
                if (itemPainter_ != null)
                {
                    itemPainter_.Layout(rec);
                }
                updateItemInfo();
            }

            private void updateItemInfo()
            {
                if (itemPainter_ != null)
                {
                    // Each row spans the full area width; its height is the painter's pitch.
                    itemSize_ = new Size(bounds_.Width, itemPainter_.ItemHeight);
                }
            }

            public Size ItemSize
            {
                get
                {
                    return itemSize_;
                }
            }

            public int VerticalInterval
            {
                get
                {
                    return 0;
                }
            }

            public int HorizontalInterval
            {
                get
                {
                    return 0;
                }
            }

            /// <summary>
            /// Rows are stacked without gaps, so the row is a plain division: with a height of 24,
            /// Y = 50 gives index 2. X is ignored, and -1 is returned while the height is not
            /// positive.
            /// </summary>
            public int PointToIndex(Point pos)
            {
                if (itemSize_.Height > 0)
                {
                    return pos.Y / itemSize_.Height;
                }
                return -1;
            }

            public Rectangle IndexToRect(int idx)
            {
                // Row idx starts at idx times the height; for example, height 24 and idx 3 give Y
                // 72.
                return new Rectangle(0, idx * itemSize_.Height, itemSize_.Width, itemSize_.Height);
            }

            #endregion
        }

        /// <summary>
        /// Grid layout whose sizes are read live from the painter on every query, so SetItemPainter
        /// must be called before any size or index query.
        /// </summary>
        private class MapItemLayout : IItemLayout
        {
            private IMapItemPainter itemPainter_;
            private Rectangle bounds_;

            #region IItemLayout メンバ

            /// <summary>
            /// Unlike ListItemLayout, nothing is cached here, and the painter's Layout runs only
            /// through SetBounds.
            /// </summary>
            public void SetItemPainter(IItemPainter painter)
            {
                if (!(painter is IMapItemPainter))
                {
                    throw new ArgumentException();
                }
                itemPainter_ = (IMapItemPainter)painter;
            }

            public void SetBounds(Rectangle rec)
            {
                bounds_ = rec;
                if (itemPainter_ != null)
                {
                    itemPainter_.Layout(rec);
                }
            }

            public Size ItemSize
            {
                get
                {
                    return itemPainter_.ItemSize;
                }
            }

            public int VerticalInterval
            {
                get
                {
                    return itemPainter_.ItemInterval.Height;
                }
            }

            public int HorizontalInterval
            {
                get
                {
                    return itemPainter_.ItemInterval.Width;
                }
            }

            /// <summary>
            /// Finds the column and row by cell pitch, then rejects points that fall in the gaps.
            /// Example: ItemSize 60x40, ItemInterval 10x5, area width 200 (3 columns), point (75,
            /// 30). The column is 75/70 = 1 with offset 5 &lt; 60, and the row is 30/45 = 0 with
            /// offset 30 &lt; 40, so the index is 3*0+1 = 1. At X = 125 the offset 55 is inside a
            /// cell, but at X = 65 the offset 65 lies in the gap and -1 is returned, as it is for
            /// any column past the last one that fits.
            /// </summary>
            public int PointToIndex(Point pos)
            {
                int wCol = pos.X / (ItemSize.Width + HorizontalInterval);
                int wRow = pos.Y / (ItemSize.Height + VerticalInterval);
                int relX = (pos.X % (ItemSize.Width + HorizontalInterval));
                int relY = (pos.Y % (ItemSize.Height + VerticalInterval));
                if (!(relX >= 0 && ItemSize.Width > relX && relY >= 0 && ItemSize.Height > relY && wCol < numHorzItems()))
                {
                    return -1;
                }
                return numHorzItems() * wRow + wCol;
            }

            public Rectangle IndexToRect(int idx)
            {
                // Inverse of PointToIndex: with 3 columns, index 4 is row 1, column 1.
                int numCol = numHorzItems();
                int col = idx % numCol;
                int row = idx / numCol;

                return new Rectangle(
                    col * (ItemSize.Width + HorizontalInterval),
                    row * (ItemSize.Height + VerticalInterval),
                    ItemSize.Width,
                    ItemSize.Height);
            }
            /// <summary>
            /// Counts the columns that fit: the first cell needs only its width, and each further
            /// cell needs width plus gap. For width 200, cell 60 and gap 10, the result is 1 +
            /// 140/70 = 3, which uses exactly 60*3 + 10*2 = 200.
            /// </summary>
            private int numHorzItems()
            {
                return 1 + (bounds_.Width - ItemSize.Width) / (ItemSize.Width + HorizontalInterval);
            }
            #endregion
        }


        // Standard Painters

        public class ItemContentPainter
        {
            private PSListBox owner_;
            /// <summary>
            /// Text brushes indexed 0 normal, 1 hilite and 2 selected, matching the order of names
            /// in SetResource.
            /// </summary>
            private Brush[] itemTextBrush_;
            private Padding itemMargin_;
            private int itemHeight_;
            private int itemInterval_;
            /// <summary>
            /// False until a non-null resource has been read. Until then, ItemHeight and DrawItem
            /// retry with the owner's Resource on each call.
            /// </summary>
            private bool resourceAttached_;


            public ItemContentPainter(PSListBox owner)
            {
                owner_ = owner;
            }

            public ItemContentPainter(PSListBox owner, ResControl rc)
                : this(owner)
            {
                this.SetResource(rc);
            }

            /// <summary>
            /// A null resource leaves every value at its default and the painter unattached, so the
            /// next call tries again.
            /// </summary>
            private void SetResource(ResControl rc)
            {
                if (rc != null)
                {
                    this.itemTextBrush_ = rc.Props.GetBrushArray(new string[] { "itemTextBrush_nrm", "itemTextBrush_hil", "itemTextBrush_sel" }, null);
                    this.itemMargin_ = rc.Props.GetMargin("itemMargin", Padding.Empty);
                    this.itemHeight_ = rc.Props.GetInt("itemHeight", 0);
                    this.itemInterval_ = rc.Props.GetInt("itemInterval", 0);
                    this.resourceAttached_ = true;
                }
            }

            /// <summary>
            /// Row pitch, in order of preference. First, an explicit itemHeight plus itemInterval.
            /// Otherwise, the font height rounded up plus vertical margin and interval: 15.2
            /// becomes 16, and with margins 2 and 2 and interval 4 the result is 24. Otherwise, 20
            /// plus the vertical margin.
            /// </summary>
            public int ItemHeight
            {
                get
                {
                    if (!this.resourceAttached_)
                    {
                        this.SetResource(this.owner_.Resource);
                    }

                    if (this.itemHeight_ > 0)
                    {
                        return itemHeight_ + itemInterval_;
                    }

                    if (this.owner_.Font != null)
                    {
                        return (int)Math.Ceiling(owner_.Font.GetHeight()) + this.itemMargin_.Vertical + this.itemInterval_;
                    }

                    return 20 + this.itemMargin_.Vertical;
                }
            }

            public void DrawItem(Graphics g, ItemPaintData paintData)
            {
                if (!this.resourceAttached_)
                {
                    this.SetResource(this.owner_.Resource);
                }

                if (paintData.Item != null)
                {
                    Brush textBrush;
                    // A selected item uses the selected brush if present, else the normal one. A
                    // hilited item uses the hilite brush only when it exists. Every other item
                    // uses the normal brush.
                    if (paintData.Selected)
                    {
                        textBrush = this.itemTextBrush_[2] ?? this.itemTextBrush_[0];
                    }
                    else if (paintData.Hilite && this.itemTextBrush_[1] != null)
                    {
                        textBrush = this.itemTextBrush_[1] ?? this.itemTextBrush_[0];
                    }
                    else
                    {
                        textBrush = this.itemTextBrush_[0];
                    }

                    Rectangle stringRec = paintData.ItemBounds;
                    // The interval is the bottom strip of each row, so text is laid out only in
                    // the part above it.
                    stringRec.Height -= this.itemInterval_;

                    // Cloned because the alignments are changed below and the shared
                    // GenericTypographic instance must not be altered. The clone is disposed at
                    // the end.
                    StringFormat sf = (StringFormat)StringFormat.GenericTypographic.Clone();
                    sf.Alignment = StringAlignment.Near;
                    sf.LineAlignment = StringAlignment.Center;
                    sf.HotkeyPrefix = HotkeyPrefix.None;
                    sf.FormatFlags = StringFormatFlags.NoWrap;

                    // Without header columns the whole item is drawn as one ToString line,
                    // top-aligned inside the margins.
                    if (this.owner_.Header == null || this.owner_.Header.Column.Length == 0)
                    {
                        stringRec = GraphicsLib.AddMargin(stringRec, this.itemMargin_);

                        sf.LineAlignment = StringAlignment.Near;
                        if (this.owner_.Font != null)
                        {
                            g.DrawString(paintData.Item.ToString(), owner_.Font, textBrush, stringRec, sf);
                        }
                    }
                    else
                    {
                        // With columns, only IColumnItem items get text or images; for any other
                        // item the row content stays empty.
                        IColumnItem ci = paintData.Item as IColumnItem;
                        if (ci != null)
                        {
                            // Called once per header column with its index, data and bounds within
                            // the row. Each cell gets the margin and a clip for the duration of
                            // the using block, so its content cannot spill into the next column.
                            this.owner_.Header.EnumColumnBounds(stringRec, delegate(int idx, ColumnData cd, Rectangle ir)
                            {
                                Rectangle cellRec = GraphicsLib.AddMargin(ir, this.itemMargin_);
                                object columnItem = ci.GetAt(idx);

                                using (new GraphicsLib.ClipRegionHolder(g, cellRec))
                                {
                                    if (columnItem is Image)
                                    {
                                        Image columnImg = (Image)columnItem; // 画像のままで描くと伸び縮みしてしまう。
                                        // Draws a pixel-unit source rectangle of the fitted size,
                                        // taken from the image's top-left corner, at the fitted
                                        // position, instead of scaling the whole image into the
                                        // cell.
                                        Rectangle cimgRec = GraphicsLib.CalcFitRectangle(cellRec, new Rectangle(0, 0, columnImg.Width, columnImg.Height));
                                        g.DrawImage(columnImg, cimgRec.X, cimgRec.Y, new Rectangle(0, 0, cimgRec.Width, cimgRec.Height), GraphicsUnit.Pixel);
                                    }
                                    else if (columnItem is string)
                                    {
                                        // The alignment set here stays on the shared StringFormat
                                        // for later columns. A value outside these three cases
                                        // keeps whatever alignment the previous column set.
                                        switch (cd.ItemTextAlign)
                                        {
                                            case ItemTextAlign.Left:
                                                sf.Alignment = StringAlignment.Near;
                                                break;
                                            case ItemTextAlign.Center:
                                                sf.Alignment = StringAlignment.Center;
                                                break;
                                            case ItemTextAlign.Right:
                                                sf.Alignment = StringAlignment.Far;
                                                break;
                                        }

                                        if (this.owner_.Font != null)
                                        {
                                            g.DrawString((string)columnItem, owner_.Font, textBrush, cellRec, sf);
                                        }
                                    }
                                }
                            });
                        }
                    }
                    sf.Dispose();
                }
            }
        }

        /// <summary>
        /// Default list-mode painter. It draws a selection or hilite backdrop, preferring an image
        /// over a brush, and then lets ItemContentPainter draw the content. rc is dereferenced
        /// directly, so it must not be null.
        /// </summary>
        private class DefaultListItemPainter : ItemPainterBase
        {
            private ImageElement selItemImage_;
            private Brush selItemBrush_;
            private ImageElement hilItemImage_;
            private Brush hilItemBrush_;
            private ItemContentPainter contentPainter_;


            internal DefaultListItemPainter(PSListBox owner, ResControl rc)
            {
                contentPainter_ = new ItemContentPainter(owner, rc);

                selItemImage_ = rc.TryGetImage("itemImage_sel");
                if (selItemImage_ == null)
                {
                    // The brush is read only when no image exists, so at most one of each image
                    // and brush pair is set.
                    selItemBrush_ = rc.Props.GetBrush("itemBrush_sel", null);
                }

                hilItemImage_ = rc.TryGetImage("itemImage_hil");
                if (hilItemImage_ == null)
                {
                    hilItemBrush_ = rc.Props.GetBrush("itemBrush_hil", null);
                }
            }

            #region IItemPainter メンバ

            public override int ItemHeight
            {
                get
                {
                    return contentPainter_.ItemHeight;
                }
            }

            /// <summary>
            /// Requests hilite tracking only when there is something to draw for it, so the list
            /// box skips hilite refreshes otherwise.
            /// </summary>
            public override PaintOption PaintOption
            {
                get
                {
                    PaintOption po = 0;
                    if (hilItemImage_ != null || hilItemBrush_ != null)
                    {
                        po |= PaintOption.ItemHilite;
                    }
                    return po;
                }
            }

            /// <summary>
            /// Because PaintDefaultBackground is not set, the list box calls this method, and it
            /// draws the list box's state-dependent background image.
            /// </summary>
            public override void DrawBackground(Graphics g, BackgroundPaintData paintData)
            {
                paintData.ListBox.PaintBackground(g);
            }

            public override void DrawItem(Graphics g, ItemPaintData paintData)
            {
                // Selection takes precedence over hilite. The content is drawn last, on top of the
                // backdrop.
                if (paintData.Selected)
                {
                    if (selItemImage_ != null)
                    {
                        GraphicsLib.DrawImage(g, paintData.ItemBounds, selItemImage_);
                    }
                    else
                    {
                        if (selItemBrush_ != null)
                        {
                            g.FillRectangle(selItemBrush_, paintData.ItemBounds);
                        }
                    }
                }
                else if (paintData.Hilite)
                {
                    if (hilItemImage_ != null)
                    {
                        GraphicsLib.DrawImage(g, paintData.ItemBounds, hilItemImage_);
                    }
                    else
                    {
                        if (hilItemBrush_ != null)
                        {
                            g.FillRectangle(hilItemBrush_, paintData.ItemBounds);
                        }
                    }
                }

                this.contentPainter_.DrawItem(g, paintData);
            }
            #endregion
        }
    }
}
