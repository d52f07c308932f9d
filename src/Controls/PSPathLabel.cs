/*
 * Draws a path as a row of level names separated by a resource image, keeping the last level
 * visible and dropping levels from the left when they do not fit. Resource data supplies the
 * separator image, the gap between levels, and two brushes: one for the final level and one for
 * the rest. The paint code reads the values set in ResourceChanged. Setting Path repaints at once,
 * and MaxLevelWidth caps each level's width and turns on ellipsis trimming.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
    public class PSPathLabel : PSControl
    {
        #region リソース
        ResControl res_;
        ImageElement levelSeparator_;
        int levelInterval_;
        Brush[] textBrush_;

        protected override void ResourceChanged(ResControl rc)
        {
            res_ = rc;
            levelSeparator_ = res_.GetImage("levelSeparator");
            levelInterval_ = res_.Props.GetInt("levelInterval");
            textBrush_ = res_.Props.GetBrushArray("textBrush_mid", "textBrush_last");
            updateFormat();
        }
        #endregion

        #region コンストラクタ
        public PSPathLabel()
        {
            DefaultResourceName = "PathLabel";

            SetStyle(ControlStyles.Selectable, false);
        }
        #endregion

        #region 表示オプション (public)
        string[] path_;
        public string[] Path
        {
            get { return path_; }
            set
            {
                path_ = value;
                Refresh();
            }
        }
        #endregion

        #region 表示オプション (public method)
        public void SetPath(string[] path)
        {
            Path = path;
        }

        public void SetPath(string path)
        {
            // Splits on backslash and keeps empty parts, so a doubled or trailing separator yields
            // an empty level.
            Path = path.Split('\\');
        }
        #endregion

        #region 最大パス幅設定
        public int MaxLevelWidth
        {
            get { return maxLabelWidth_; }
            set
            {
                maxLabelWidth_ = value;
                updateFormat();
            }
        }
        int maxLabelWidth_;
        #endregion

        #region StringFormat
        // 各パスの文字列表示のフォーマット
        StringFormat strfmt_;
        /// <summary>
        /// Rebuilt on each resource or width change. Ellipsis trimming applies only when
        /// MaxLevelWidth is positive, and text never wraps.
        /// </summary>
        void updateFormat()
        {
            strfmt_ = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = MaxLevelWidth > 0 ? StringTrimming.EllipsisCharacter : StringTrimming.None,
                HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None,
                FormatFlags = StringFormatFlags.NoWrap,
            };
        }
        #endregion

        protected override void OnPaintFullImage(Graphics g, Rectangle rec)
        {
            if (this.Path == null || this.Path.Length == 0)
                return;
            // 全てのパスの表示幅を計算する
            // 但し、右寄せで全て表示できなければ、左側のパスは表示しない。
            int maxLevel;
            int pathLen = 0;
            int[] pathWidth = new int[this.Path.Length];
            // Walks backwards from the last level, adding each width (capped at MaxLevelWidth when
            // nonzero) plus one gap for every level after the first, and stops at the first level
            // that makes the total exceed the width. For widths 50, 40, 30, gap 10 and width 90:
            // level 2 gives 40, level 1 gives 90 and level 0 gives 140. maxLevel then steps back
            // to 1, so levels 1 and 2 are drawn.
            for (maxLevel = this.Path.Length - 1; maxLevel >= 0; maxLevel--)
            {
                Size sz = GraphicsLib.CeilSize(g.MeasureString(this.Path[maxLevel], this.Font));
                pathWidth[maxLevel] = sz.Width;
                if (MaxLevelWidth == 0 || sz.Width < MaxLevelWidth)
                {
                    pathWidth[maxLevel] = sz.Width;
                    pathLen += sz.Width;
                }
                else
                {
                    pathWidth[maxLevel] = MaxLevelWidth;
                    pathLen += MaxLevelWidth;
                }

                if (maxLevel > 0)
                {
                    // パスとパスの間隔
                    pathLen += levelInterval_;
                }
                if (pathLen > rec.Width)
                {
                    // If even the last level overflows, it is still drawn alone; otherwise the
                    // overflowing level is excluded.
                    if (maxLevel >= this.Path.Length - 1)
                    {
                        break;
                    }
                    else
                    {
                        maxLevel++;
                        break;
                    }
                }
            }

            // 座標と共に表示
            Rectangle pr = rec;
            pr.Width = 0;
            // A loop that never overflowed ends at −1, which means every level fits.
            maxLevel = Math.Max(0, maxLevel);
            for (int i = maxLevel; i < this.Path.Length; i++)
            {
                // Every drawn level after index 0 is preceded by its gap, with the separator
                // centered in it, matching the gap counted during measurement.
                if (i > 0)
                {
                    // 区切り文字を表示
                    Rectangle srec;
                    srec = new Rectangle(pr.X + (levelInterval_ - levelSeparator_.Rect.Width) / 2,
                                     pr.Y + (pr.Height - levelSeparator_.Rect.Height) / 2,
                                     levelSeparator_.Rect.Width, levelSeparator_.Rect.Height);

                    GraphicsLib.DrawImage(g, srec, levelSeparator_);

                    pr.X += levelInterval_;
                }

                // 文字を表示
                pr.Width = pathWidth[i];
                // The last level uses the second brush and all others use the first.
                Brush textBrush = (i==this.Path.Length-1) ? textBrush_[1] : textBrush_[0];
                if (Font != null)
                    g.DrawString(this.Path[i], Font, textBrush, pr, strfmt_);
                pr.X += pathWidth[i];
            }
        }
    }
}
