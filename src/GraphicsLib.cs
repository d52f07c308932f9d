/*
 * Static drawing and layout helpers for the controls: rectangle arithmetic for positioning and
 * centring, text alignment and shared StringFormat objects, design-time placeholder drawing,
 * background painting handed to ancestors, click regions built from a bitmap's pixels, and
 * nine-slice drawing of an ImageElement. The helpers are independent except that CalcFitRectangle
 * finishes through CalcCenterBounds and the short overloads forward to their fuller forms.
 * ClipRegionHolder saves a Graphics clip when made and puts it back on Dispose, so it suits a
 * using block. Apart from the cached StringFormats, nothing keeps state between calls.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using daldenia.PSResourceLib.Properties;

using Padding = System.Windows.Forms.Padding;

namespace daldenia.PSResourceLib
{
    public static class GraphicsLib
    {

        #region calc
        /// <summary>
        /// 親Bound内の座標から、指定した座標のControlの座標を計算します。
        /// </summary>
        /// <param name="parentBounds">親Bound内の座標</param>
        /// <param name="ctrlBounds">位置決定するControlのBound</param>
        /// <param name="offset">相対オフセットが正の場合、LeftとTop基準の位置が計算されます。
        /// 相対オフセットが負の場合,RightとBottom基準の位置が計算されます。</param>
        /// <returns>計算された座標</returns>
        public static Point CalcControlPosition(Rectangle parentBounds, Rectangle ctrlBounds, Point offset)
        {
            // An offset of exactly zero counts as positive, so it anchors to the left or top edge.
            Point loc = Point.Empty;

            // （親の基準）x, y座標がマイナスの場合右端または下端に寄せる
            if (offset.X >= 0)
                loc.X = parentBounds.X + offset.X;
            else
            {
                // Example: parent X 10 and width 200 (Right 210), control width 50 and offset.X -5
                // give 210 - 50 - 5 = 155, leaving the control's right edge 5 pixels inside the
                // parent; offset.X 5 would give 15.
                loc.X = parentBounds.Right - ctrlBounds.Width + offset.X;
            }
            if (offset.Y >= 0)
                loc.Y = parentBounds.Y + offset.Y;
            else
                loc.Y = parentBounds.Bottom - ctrlBounds.Height + offset.Y;

            return loc;
        }

        public static void SetTextAlignFormat(StringFormat sf, ContentAlignment align)
        {
            // Alignment takes the horizontal part and LineAlignment the vertical part; a value
            // outside the nine single cases, such as combined flags, leaves sf as it was. The
            // caller's object is changed in place.
            switch (align)
            {
                case ContentAlignment.TopLeft:
                    sf.Alignment = StringAlignment.Near;
                    sf.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.TopCenter:
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.TopRight:
                    sf.Alignment = StringAlignment.Far;
                    sf.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.MiddleLeft:
                    sf.Alignment = StringAlignment.Near;
                    sf.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.MiddleCenter:
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.MiddleRight:
                    sf.Alignment = StringAlignment.Far;
                    sf.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.BottomLeft:
                    sf.Alignment = StringAlignment.Near;
                    sf.LineAlignment = StringAlignment.Far;
                    break;
                case ContentAlignment.BottomCenter:
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Far;
                    break;
                case ContentAlignment.BottomRight:
                    sf.Alignment = StringAlignment.Far;
                    sf.LineAlignment = StringAlignment.Far;
                    break;
            }
        }

        /// <summary>
        /// SizeFを小数点切り上げでSizeに変換
        /// </summary>
        /// <param name="sz"></param>
        /// <returns></returns>
        public static Size CeilSize(SizeF sz)
        {
            // Rounds each side up so the result covers the measured size: 10.2 x 7.0 becomes 11 x
            // 7.
            return new Size((int)Math.Ceiling(sz.Width), (int)Math.Ceiling(sz.Height));
        }


        /// <summary>
        /// 塗りつぶし・外枠付きの描画ができる。
        /// </summary>
        /// <param name="g"></param>
        /// <param name="r"></param>
        /// <param name="fill"></param>
        /// <param name="border"></param>
        public static void DrawBorderedRectangle(Graphics g, Rectangle r, Color fill, Color border)
        {
            using (SolidBrush brush = new SolidBrush(fill))
            {
                // The fill is inset one pixel on every side so it stays inside the border: r
                // (0,0,10,10) fills (1,1,8,8).
                g.FillRectangle(brush, new Rectangle(r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2));
            }
            // A one-pixel GDI+ outline covers Width+1 pixels, so the size shrinks by one to keep
            // the border inside r; for a 10x10 r it covers pixels 0 to 9. r is a copy, so the
            // caller's rectangle is unchanged.
            r.Width -= 1;
            r.Height -= 1;
            using (Pen pen = new Pen(border))
            {
                g.DrawRectangle(pen, r);
            }
        }

        /// <summary>
        /// 矩形のX,Y,Sizeからmarginだけを加算／減算して返す。
        /// 
        /// 通常のコントロールでは次に使うように。
        /// ClientRect = AddMargin(Rect, ctrl.Padding);
        /// </summary>
        /// <param name="r"></param>
        /// <param name="margin"></param>
        /// <returns></returns>
        public static Rectangle AddMargin(Rectangle r, Padding margin)
        {
            // Works on a copy of r, so only the return value carries the change. Example: r
            // (0,0,100,50) with Left 5, Top 3, Right 7, Bottom 2 gives (5,3,88,45). Margins larger
            // than the size give a negative width or height; nothing clamps them.
            r.X += margin.Left;
            r.Y += margin.Top;
            r.Width -= margin.Horizontal;
            r.Height -= margin.Vertical;
            return r;
        }


        /// <summary>
        /// コントロールを挿入する時のクラス情報を描画する
        /// </summary>
        /// <param name="g"></param>
        /// <param name="ctrl"></param>
        /// <param name="col"></param>
        /// <param name="drawText"></param>
        public static void DrawDesignModeClassInfo(Graphics g, Control ctrl, Color col, bool drawText)
        {
            // The whole client area is cleared to white before the dashed frame and the labels go
            // on top.
            Rectangle r = ctrl.ClientRectangle;

            g.FillRectangle(Brushes.White, r);

            // Shrunk by one so the one-pixel dashed outline lands inside the client area, as in
            // DrawBorderedRectangle.
            r.Width -= 1;
            r.Height -= 1;
            using (Pen pen = new Pen(col, 1))
            {
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                g.DrawRectangle(pen, r);
            }

            if (drawText)
            {
                if (ctrl.Font != null)
                {
                    Color textCol = Color.FromArgb(0xd0, 0xd0, 0xd0);
                    string txt = ctrl.Text;
                    if (string.IsNullOrEmpty(txt))
                    {
                        // An empty Text falls back to a sample string from the library resources
                        // so the font can still be seen.
                        txt = Resources.ControlTestText;
                    }
                    using (Brush brush = new SolidBrush(textCol))
                    {
                        g.DrawString(txt, ctrl.Font, brush, r);
                    }
                }
            }

            string name;
            if (string.IsNullOrEmpty(ctrl.Name))
            {
                // Unnamed controls show their type name instead.
                name = ctrl.GetType().Name;
            }
            else
            {
                name = ctrl.Name;
            }
            using (Font fnt = new Font(FontFamily.GenericSansSerif, 10))
            {
                using (Brush brush = new SolidBrush(col))
                {
                    using (StringFormat sf = new StringFormat())
                    {
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Far;
                        // The name is centred and pushed to the bottom of the frame, over any
                        // sample text drawn earlier.
                        g.DrawString(name, fnt, brush, r, sf);
                    }
                }
            }
        }



        /// <summary>
        /// ctrlの親コントロールで描画を持つものを探し
        /// 描画を行わせて見かけ上の背景を描く。
        /// （例：TabControlの背景にそのタブページの背景が描かれる）
        /// </summary>
        /// <param name="g"></param>
        /// <param name="ctrl"></param>
        public static void PaintBackground(Graphics g, Control ctrl)
        {
            // Bounds is in the parent's coordinates, the space the walk in the overload below
            // starts in.
            PaintBackground(g, ctrl, ctrl.Bounds);
        }
        /// <summary>
        /// Asks each ancestor in turn, from the direct parent outward, to paint r; the first
        /// IBackgroundPainter that returns true ends the walk, and if none does, nothing is drawn.
        /// </summary>
        public static void PaintBackground(Graphics g, Control ctrl, Rectangle r)
        {
            if (ctrl.Parent != null)
            {
                Control p = ctrl.Parent;
                while (p != null)
                {
                    if (p is IBackgroundPainter)
                    {
                        if (((IBackgroundPainter)p).PaintBackground(g, r))
                            break;
                    }
                    // Moves r from p's coordinates into those of p's parent before the next
                    // ancestor is asked. Example: a control at (10,10) inside a panel at (20,30)
                    // asks the panel with (10,10) and, if it declines, the form with (30,40).
                    r.Offset(p.Location);
                    p = p.Parent;
                }
            }
        }

        /// <summary>
        /// Passes a fixed default key colour; pixels equal to it are left out of the region.
        /// </summary>
        public static Region CreateImageRegion(Bitmap img, Rectangle rec)
        {
            return CreateImageRegion(img, rec, 0xff000000);
        }

        /// <summary>
        /// Builds the region from horizontal runs: each run of pixels not equal to transparentColor
        /// becomes a one-pixel-high rectangle, and the runs are unioned. Coordinates start at rec's
        /// top-left, not at the bitmap's origin. Example row y with key K: K A A K A gives
        /// (1,y,2,1) and (4,y,1,1).
        /// </summary>
        public static Region CreateImageRegion(Bitmap img, Rectangle rec, uint transparentColor)
        {
            Region rgn = new Region();
            // A new Region covers an infinite area, so it is emptied before runs are added.
            rgn.MakeEmpty();
            // Locking as Format32bppArgb gives four bytes per pixel whatever the bitmap's own
            // format, which the address arithmetic relies on.
            BitmapData data = img.LockBits(rec, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int yi = 0; yi < data.Height; yi++)
            {
                int startX = -1;
                for (int xi = 0; xi < data.Width; xi++)
                {
                    // Rows are stepped by Stride, not Width * 4, because rows can be padded.
                    long addr = data.Scan0.ToInt64() + (yi * data.Stride) + (xi * 4);
                    // The whole 32-bit value is compared, so alpha must match too; a pixel that
                    // differs from the key only in alpha joins the region.
                    uint col = (uint)Marshal.ReadInt32(new IntPtr(addr));

                    if (col != transparentColor)
                    {
                        // -1 means no run is open; the first non-key pixel opens one.
                        if (startX == -1)
                            startX = xi;
                    }
                    else
                    {
                        if (startX != -1)
                        {
                            rgn.Union(new Rectangle(startX, yi, xi - startX, 1));
                            startX = -1;
                        }
                    }
                }
                // Closes a run that reaches the last column, since no key pixel ended it.
                if (startX != -1)
                {
                    rgn.Union(new Rectangle(startX, yi, data.Width - startX, 1));
                    startX = -1;
                }
            }
            img.UnlockBits(data);
            return rgn;
        }
        #endregion 画像周りの処理
        #region ImageElement


        /// <summary>
        /// 3×3の9分割イメージ(ステーショナリ)ベクター画像を描く関数です。
        /// </summary>
        /// <param name="g">Graphicsクラスにキャストできるオブジェクトは引数にできます。</param>
        /// <param name="bounds">指定のイメージを描画したい場所をRectangleクラスで指定します。</param>
        /// <param name="ie">描画したいイメージの情報が入っているImageElementクラスを入れて下さい。</param>
        /// <param name="destMargin">描画先のマージンを指定します。</param>
        public static void DrawImage(Graphics g, Rectangle bounds, ImageElement ie, Padding destMargin)
        {
            // Without margins the whole source rect is stretched into bounds in one call.
            // Otherwise the image is cut into a 3x3 grid: corners go from srcM-sized source blocks
            // into destM-sized target blocks, edges stretch along one axis and the centre along
            // both.
            if (ie.Margin.Horizontal == 0 && ie.Margin.Vertical == 0)
            {
                g.DrawImage(ie.Image, bounds, ie.Rect, GraphicsUnit.Pixel);
            }
            else
            {
                // Example: ie.Rect 30x30 with all margins 10, bounds (0,0,100,50) and destMargin
                // 5: the top-left corner maps (0,0,10,10) to (0,0,5,5), the top edge maps
                // (10,0,10,10) to (5,0,90,5), and the centre maps (10,10,10,10) to (5,5,90,40).
                Padding destM = destMargin;
                Padding srcM = ie.Margin;
                Rectangle destR = bounds;
                Rectangle srcR = ie.Rect;

                // The top row is drawn only when the source has a top margin; each corner also
                // needs its side margin in both source and destination, since a zero-width block
                // has nothing to draw.
                if (srcM.Top > 0)
                {
                    if (destM.Left > 0 && srcM.Left > 0)
                    {
                        g.DrawImage(ie.Image,
                            new Rectangle(destR.Left, destR.Top, destM.Left, destM.Top),
                            new Rectangle(srcR.Left, srcR.Top, srcM.Left, srcM.Top),
                            GraphicsUnit.Pixel);
                    }

                    g.DrawImage(ie.Image,
                        new Rectangle(destR.Left + destM.Left, destR.Top, destR.Width - destM.Horizontal, destM.Top),
                        new Rectangle(srcR.Left + srcM.Left, srcR.Top, srcR.Width - srcM.Horizontal, srcM.Top),
                        GraphicsUnit.Pixel);

                    if (destM.Right > 0 && srcM.Right > 0)
                    {
                        g.DrawImage(ie.Image,
                            new Rectangle(destR.Right - destM.Right, destR.Top, destM.Right, destM.Top),
                            new Rectangle(srcR.Right - srcM.Right, srcR.Top, srcM.Right, srcM.Top),
                            GraphicsUnit.Pixel);
                    }
                }

                // Middle row: the left and right edges stretch vertically between the top and
                // bottom margins; the centre piece is drawn in every case.
                if (destM.Left > 0 && srcM.Left > 0)
                {
                    g.DrawImage(ie.Image,
                        new Rectangle(destR.Left, destR.Top + destM.Top, destM.Left, destR.Height - destM.Vertical),
                        new Rectangle(srcR.Left, srcR.Top + srcM.Top, srcM.Left, srcR.Height - srcM.Vertical),
                        GraphicsUnit.Pixel);
                }

                g.DrawImage(ie.Image,
                    new Rectangle(destR.Left + destM.Left, destR.Top + destM.Top, destR.Width - destM.Horizontal, destR.Height - destM.Vertical),
                    new Rectangle(srcR.Left + srcM.Left, srcR.Top + srcM.Top, srcR.Width - srcM.Horizontal, srcR.Height - srcM.Vertical),
                    GraphicsUnit.Pixel);

                if (destM.Right > 0 && srcM.Right > 0)
                {
                    g.DrawImage(ie.Image,
                        new Rectangle(destR.Right - destM.Right, destR.Top + destM.Top, destM.Right, destR.Height - destM.Vertical),
                        new Rectangle(srcR.Right - srcM.Right, srcR.Top + srcM.Top, srcM.Right, srcR.Height - srcM.Vertical),
                        GraphicsUnit.Pixel);
                }

                // Bottom row, laid out like the top row but measured up from destR.Bottom and
                // srcR.Bottom.
                if (destM.Bottom > 0 && srcM.Bottom > 0)
                {
                    if (destM.Left > 0 && srcM.Left > 0)
                    {
                        g.DrawImage(ie.Image,
                            new Rectangle(destR.Left, destR.Bottom - destM.Bottom, destM.Left, destM.Bottom),
                            new Rectangle(srcR.Left, srcR.Bottom - srcM.Bottom, srcM.Left, srcM.Bottom),
                            GraphicsUnit.Pixel);
                    }

                    g.DrawImage(ie.Image,
                        new Rectangle(destR.Left + destM.Left, destR.Bottom - destM.Bottom, destR.Width - destM.Horizontal, destM.Bottom),
                        new Rectangle(srcR.Left + srcM.Left, srcR.Bottom - srcM.Bottom, srcR.Width - srcM.Horizontal, srcM.Bottom),
                        GraphicsUnit.Pixel);

                    if (destM.Right > 0 && srcM.Right > 0)
                    {
                        g.DrawImage(ie.Image,
                            new Rectangle(destR.Right - destM.Right, destR.Bottom - destM.Bottom, destM.Right, destM.Bottom),
                            new Rectangle(srcR.Right - srcM.Right, srcR.Bottom - srcM.Bottom, srcM.Right, srcM.Bottom),
                            GraphicsUnit.Pixel);
                    }
                }
            }
        }


        /// <summary>
        /// 3×3の9分割イメージ(ステーショナリ)ベクター画像を描く関数です。
        /// </summary>
        /// <param name="g">Graphicsクラスにキャストできるオブジェクトは引数にできます。</param>
        /// <param name="bounds">指定のイメージを描画したい場所をRectangleクラスで指定します。</param>
        /// <param name="ie">描画したいイメージの情報が入っているImageElementクラスを入れて下さい。</param>
        public static void DrawImage(Graphics g, Rectangle bounds, ImageElement ie)
        {
            // Same nine-slice cut as the overload above, but the destination margins equal the
            // source margins, so corners keep their pixel size and only edges and centre stretch.
            // Example: ie.Rect 30x30 with margins 10 drawn into bounds 100x50 copies each 10x10
            // corner 1:1 and stretches the 10x10 centre to 80x30. PSImageButton draws through this
            // overload.
            if (ie.Margin.Horizontal == 0 && ie.Margin.Vertical == 0)
            {
                g.DrawImage(ie.Image, bounds, ie.Rect, GraphicsUnit.Pixel);
            }
            else
            {
                Padding srcM = ie.Margin;
                Rectangle destR = bounds;
                Rectangle srcR = ie.Rect;

                if (srcM.Top > 0)
                {
                    if (srcM.Left > 0)
                    {
                        g.DrawImage(ie.Image,
                            new Rectangle(destR.Left, destR.Top, srcM.Left, srcM.Top),
                            new Rectangle(srcR.Left, srcR.Top, srcM.Left, srcM.Top),
                            GraphicsUnit.Pixel);
                    }

                    // The top edge keeps its source height and stretches only in width.
                    g.DrawImage(ie.Image,
                        new Rectangle(destR.Left + srcM.Left, destR.Top, destR.Width - srcM.Horizontal, srcM.Top),
                        new Rectangle(srcR.Left + srcM.Left, srcR.Top, srcR.Width - srcM.Horizontal, srcM.Top),
                        GraphicsUnit.Pixel);

                    if (srcM.Right > 0)
                    {
                        g.DrawImage(ie.Image,
                            new Rectangle(destR.Right - srcM.Right, destR.Top, srcM.Right, srcM.Top),
                            new Rectangle(srcR.Right - srcM.Right, srcR.Top, srcM.Right, srcM.Top),
                            GraphicsUnit.Pixel);
                    }
                }

                if (srcM.Left > 0)
                {
                    g.DrawImage(ie.Image,
                        new Rectangle(destR.Left, destR.Top + srcM.Top, srcM.Left, destR.Height - srcM.Vertical),
                        new Rectangle(srcR.Left, srcR.Top + srcM.Top, srcM.Left, srcR.Height - srcM.Vertical),
                        GraphicsUnit.Pixel);
                }

                g.DrawImage(ie.Image,
                    new Rectangle(destR.Left + srcM.Left, destR.Top + srcM.Top, destR.Width - srcM.Horizontal, destR.Height - srcM.Vertical),
                    new Rectangle(srcR.Left + srcM.Left, srcR.Top + srcM.Top, srcR.Width - srcM.Horizontal, srcR.Height - srcM.Vertical),
                    GraphicsUnit.Pixel);

                if (srcM.Right > 0)
                {
                    g.DrawImage(ie.Image,
                        new Rectangle(destR.Right - srcM.Right, destR.Top + srcM.Top, srcM.Right, destR.Height - srcM.Vertical),
                        new Rectangle(srcR.Right - srcM.Right, srcR.Top + srcM.Top, srcM.Right, srcR.Height - srcM.Vertical),
                        GraphicsUnit.Pixel);
                }

                if (srcM.Bottom > 0)
                {
                    if (srcM.Left > 0)
                    {
                        g.DrawImage(ie.Image,
                            new Rectangle(destR.Left, destR.Bottom - srcM.Bottom, srcM.Left, srcM.Bottom),
                            new Rectangle(srcR.Left, srcR.Bottom - srcM.Bottom, srcM.Left, srcM.Bottom),
                            GraphicsUnit.Pixel);
                    }

                    g.DrawImage(ie.Image,
                        new Rectangle(destR.Left + srcM.Left, destR.Bottom - srcM.Bottom, destR.Width - srcM.Horizontal, srcM.Bottom),
                        new Rectangle(srcR.Left + srcM.Left, srcR.Bottom - srcM.Bottom, srcR.Width - srcM.Horizontal, srcM.Bottom),
                        GraphicsUnit.Pixel);

                    if (srcM.Right > 0)
                    {
                        g.DrawImage(ie.Image,
                            new Rectangle(destR.Right - srcM.Right, destR.Bottom - srcM.Bottom, srcM.Right, srcM.Bottom),
                            new Rectangle(srcR.Right - srcM.Right, srcR.Bottom - srcM.Bottom, srcM.Right, srcM.Bottom),
                            GraphicsUnit.Pixel);
                    }
                }
            }
        }

        #endregion

        #region ClipRegionHolder
        /// <summary>
        /// 一時的に描画クリッピング領域を戻して置くクラス
        /// </summary>
        public class ClipRegionHolder : IDisposable
        {
            /// <summary>
            /// The Graphics to restore and the clip it had when the holder was made.
            /// </summary>
            Graphics graphics_;
            Region oldRegion_;
            public ClipRegionHolder(Graphics g)
            {
                graphics_ = g;
                // Saved before any clip change, because the chained constructors run this one
                // first.
                oldRegion_ = g.Clip;
            }

            public ClipRegionHolder(Graphics g, Rectangle clipRect)
                : this(g)
            {
                // The holder creates this Region but does not dispose it.
                g.Clip = new Region(clipRect);
            }

            public ClipRegionHolder(Graphics g, Region clipRgn)
                : this(g)
            {
                // The caller's region is assigned as given; the holder does not dispose it.
                g.Clip = clipRgn;
            }

            #region IDisposable メンバ

            public void Dispose()
            {
                // Restores the clip saved at construction; holders on the same Graphics should be
                // disposed in reverse order of creation so the outermost clip ends up restored.
                graphics_.Clip = oldRegion_;
            }

            #endregion
        }

        #endregion
        #region StringFormats
        /// <summary>
        /// テキトーにいろいろなStringFormatを準備しておくクラス
        /// </summary>
        public static class StringFormats
        {
            /// <summary>
            /// Each format is made on first use and the same instance is returned afterwards, so
            /// callers share it and must not change or dispose it.
            /// </summary>
            static StringFormat middleLeft_;
            static StringFormat middleCenter_;
            static StringFormat middleRight_;

            public static StringFormat MiddleLeft
            {
                get
                {
                    if (middleLeft_ == null)
                    {
                        // Single line (NoWrap), allowed to draw past the layout rectangle
                        // (NoClip), no trimming, and '&' drawn as plain text rather than as a
                        // hotkey marker; the other two formats differ only in horizontal
                        // alignment.
                        middleLeft_ = new StringFormat()
                        {
                            Alignment = StringAlignment.Near,
                            LineAlignment = StringAlignment.Center,
                            Trimming = StringTrimming.None,
                            HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None,
                            FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.NoClip,
                        };
                    }
                    return middleLeft_;
                }
            }

            public static StringFormat MiddleCenter
            {
                get
                {
                    if (middleCenter_ == null)
                    {
                        middleCenter_ = new StringFormat()
                        {
                            Alignment = StringAlignment.Center,
                            LineAlignment = StringAlignment.Center,
                            Trimming = StringTrimming.None,
                            HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None,
                            FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.NoClip,
                        };
                    }
                    return middleCenter_;
                }
            }

            public static StringFormat MiddleRight
            {
                get
                {
                    if (middleRight_ == null)
                    {
                        middleRight_ = new StringFormat()
                        {
                            Alignment = StringAlignment.Far,
                            LineAlignment = StringAlignment.Center,
                            Trimming = StringTrimming.None,
                            HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None,
                            FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.NoClip,
                        };
                    }
                    return middleRight_;
                }
            }
        }

        #endregion


        /// <summary>
        /// 画像をその矩形内に最大化した場合の矩形サイズを算出
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="sr"></param>
        /// <returns></returns>
        public static Rectangle CalcFitRectangle(Rectangle dr, Rectangle sr)
        {
            int w, h;
            // A source no wider than dr and strictly shorter than it keeps its own size and is
            // only centred.
            if (sr.Width <= dr.Width && sr.Height < dr.Height)
            {
                w = sr.Width;
                h = sr.Height;
            }
            else
            {
                // Otherwise the smaller of the two scale ratios is applied to both sides to keep
                // the aspect ratio. Example: dr 200x100 and sr 400x100 give rw 0.5 and rh 1.0, so
                // 200x50, centred 25 pixels below dr's top. The int casts truncate.
                double rw = (double)dr.Width / sr.Width;
                double rh = (double)dr.Height / sr.Height;
                if (rw < rh)
                {
                    w = dr.Width;
                    h = (int)(sr.Height * rw);
                }
                else
                {
                    w = (int)(sr.Width * rh);
                    h = dr.Height;
                }
            }

            return CalcCenterBounds(dr, w, h);
        }

        /// <summary>
        /// 親の中央に、子を配置する時のTopLeft座標を計算する
        /// </summary>
        /// <param name="parent">親矩形</param>
        /// <param name="child">子のSize部分を使用</param>
        /// <returns>TopLeft座標</returns>
        public static Point CalcCenterLocation(Rectangle parent, Rectangle child)
        {
            return CalcCenterLocation(parent, child.Width, child.Height);
        }

        /// <summary>
        /// 親の中央に、子を配置する時のTopLeft座標を計算する
        /// </summary>
        /// <param name="parent">親矩形</param>
        /// <param name="cx">子の幅</param>
        /// <param name="cy">子の高さ</param>
        /// <returns>TopLeft座標</returns>
        public static Point CalcCenterLocation(Rectangle parent, int cx, int cy)
        {
            Point pt = new Point();
            // Integer division truncates toward zero: parent width 101 and cx 40 give an X offset
            // of 30; a child wider than the parent gets a negative offset, so width 10 and cx 15
            // give -2.
            pt.X = parent.X + (parent.Width - cx) / 2;
            pt.Y = parent.Y + (parent.Height - cy) / 2;

            return pt;
        }

        /// <summary>
        /// 親の中央に、子を配置する時のConstrain矩形を計算する
        /// </summary>
        /// <param name="parent">親矩形</param>
        /// <param name="child">子のSize部分を使用</param>
        /// <returns>Constrain矩形</returns>
        public static Rectangle CalcCenterBounds(Rectangle parent, Rectangle child)
        {
            return CalcCenterBounds(parent, child.Width, child.Height);
        }


        /// <summary>
        /// 親の中央に、子を配置する時のConstrain矩形を計算する
        /// </summary>
        /// <param name="parent">親矩形</param>
        /// <param name="cx">子の幅</param>
        /// <param name="cy">子の高さ</param>
        /// <returns>Constrain矩形</returns>
        public static Rectangle CalcCenterBounds(Rectangle parent, int cx, int cy)
        {
            Rectangle bounds = new Rectangle();
            // Same centring as CalcCenterLocation, with the child size kept as the rectangle's
            // size.
            bounds.X = parent.X + (parent.Width - cx) / 2;
            bounds.Y = parent.Y + (parent.Height - cy) / 2;
            bounds.Width = cx;
            bounds.Height = cy;

            return bounds;
        }
    }
}
