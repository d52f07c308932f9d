/*
 * Lays out child controls on a three-by-three grid and scales the result by a size ratio once the
 * panel is frozen. The widths of the outer columns and the heights of the outer rows come from
 * InnerMapOffset. Designers attach TablePosition and AlignmentMargin to direct children as
 * extender properties; both are kept in dictionaries keyed by control, and each change relays out
 * only that control. The custom layout engine calls updateAlignedLayout for all children whenever
 * WinForms performs layout. Offsets and margins are stored in logical units: Freeze divides the
 * existing values by the ratio, while the getters, the layout and the design-time guides multiply
 * by SizeRatio, which reads 1 until Freeze runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using System.Windows.Forms.Design;
using System.Drawing.Drawing2D;
using System.Drawing;
using daldenia.PSResourceLib.Controls.Design;

namespace daldenia.PSResourceLib.Controls
{
    [ProvideProperty("AlignmentMargin", typeof(Control))]
    [ProvideProperty("TablePosition", typeof(Control))]
    [Designer(typeof(ParentControlDesigner))]
    public class PSMappedLayoutPanel : Control,IExtenderProvider,IContainerControl,IPSFreezableObject,IPSFreezableContainer
    {
        /// <summary>
        /// Scale from logical to displayed units. It is reported through SizeRatio only after
        /// Freeze; before that, SizeRatio reads 1.
        /// </summary>
        float sizeRatio_ = 1.0f;
        #region コンストラクタ
        public PSMappedLayoutPanel()
        {
            // At run time the panel never takes focus or a tab stop itself; in design mode the
            // default styles are kept.
            if (!PSDebug.IsDesignMode)
            {
                SetStyle(ControlStyles.Selectable, false);
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);

                this.TabStop = false;
                this.TabIndex = 0;
            }
        }
        #endregion

        #region 他のコントロールが TabStop、TabIndex を操作できないし、操作しても意味がないので隠しておく
        [DefaultValue(false)]
        [Browsable(false)]
        public new bool TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }

        [Browsable(false)]
        [DefaultValue(0)]
        public new int TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }
        #endregion

        /// <summary>
        /// Widths of the outer grid columns and heights of the outer rows, in logical units once
        /// frozen. The setter stores the value as given.
        /// </summary>
        Padding baseBoundsOffset_;
        public Padding InnerMapOffset
        {
            get { return baseBoundsOffset_; }
            set {
                // Any negative side is rejected with ArgumentException. On success, the whole
                // panel is laid out again and repainted together with its children.
                if (value.Left < 0 || value.Top < 0 || value.Right < 0 || value.Bottom < 0)
                    throw new ArgumentException();
                baseBoundsOffset_ = value;

                PerformLayout();
                Invalidate(true);
            }
        }
        #region コントロールの追加/削除
        /// <summary>
        /// Every child gets a zero margin entry on arrival unless it already has one, so a margin
        /// set earlier is kept.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            if (controlMargin_ == null)
                controlMargin_ = new Dictionary<Control, Padding>();
            if (!controlMargin_.ContainsKey(e.Control))
                controlMargin_.Add(e.Control, Padding.Empty);

            base.OnControlAdded(e);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            // Drops the child's table position and margin. Layout runs after base.OnControlRemoved
            // only if one of these existed, and it then covers all remaining children.
            bool updated = false;

            // 属性として配置座標が登録されているなら削除する
            if (tableAligns_ != null && tableAligns_.ContainsKey(e.Control))
            {
                tableAligns_.Remove(e.Control);
                updated = true;
            }
            if (controlMargin_ != null && controlMargin_.ContainsKey(e.Control))
            {
                controlMargin_.Remove(e.Control);
                updated = true;
            }

            base.OnControlRemoved(e);

            // 整列表示を更新
            if (updated)
                updateAlignedLayout(null);
        }
        #endregion

        #region 表示/再描画
        /// <summary>
        /// In design mode nothing is drawn here; OnPaint fills the background instead.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (!PSDebug.IsDesignMode)
            {
                // 背景画像と背景装飾を描画する
                GraphicsLib.PaintBackground(e.Graphics, this);
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            // Only design mode paints here: a BackColor fill, a dashed border one pixel inside the
            // client area, and four dashed guide lines that mark the grid borders.
            if (PSDebug.IsDesignMode)
            {
                Rectangle rec = this.ClientRectangle;

                Graphics g = e.Graphics;
                using (Brush brush = new SolidBrush(BackColor))
                    g.FillRectangle(brush, rec);
                Pen pen = new Pen(System.Drawing.Color.FromArgb(0xFF, 0x60, 0x60, 0x60), 1.0f);
                pen.DashStyle = DashStyle.Dash;
                g.DrawRectangle(pen, new Rectangle(0, 0, rec.Width - 1, rec.Height - 1));

                Padding offset = baseBoundsOffset_.Multiply(SizeRatio);
                g.DrawLine(pen, offset.Left, 0, offset.Left, rec.Bottom);
                g.DrawLine(pen, rec.Right - offset.Right, 0, rec.Right - offset.Right, rec.Bottom);
                g.DrawLine(pen, 0, offset.Top, rec.Right, offset.Top);
                g.DrawLine(pen, 0, rec.Bottom - offset.Bottom, rec.Right, rec.Bottom - offset.Bottom);
                pen.Dispose();
            }

        }
        #endregion

        #region 拡張プロパティ
        // AlignmentMarginの管理
        Dictionary<Control, Padding> controlMargin_;

        #region AlignmentMarginの追加
        /// <summary>
        /// Extender properties are offered only to controls whose Parent is this panel, so nested
        /// grandchildren get no TablePosition or AlignmentMargin.
        /// </summary>
        public bool CanExtend(object extendee)
        {
            if (!(extendee is Control))
                return false;
            return ((Control)extendee).Parent == this;
        }
        #endregion

        // このパネルのレイアウトエンジンは、TablePositionの設定に従って配置を更新する
        #region コントロールの整列情報を更新する
        public override LayoutEngine LayoutEngine
        {
            // A new engine is created on each access. It holds only the owner, so nothing is lost
            // between calls.
            get
            {
                return new MappedLayoutEngine(this);
            }
        }

        class MappedLayoutEngine : LayoutEngine
        {
            PSMappedLayoutPanel owner_;
            public MappedLayoutEngine(PSMappedLayoutPanel owner)
            {
                this.owner_ = owner;
            }
            /// <summary>
            /// Lays out every child that has a table position and ignores both arguments. Returning
            /// false tells the parent that no further layout is needed.
            /// </summary>
            public override bool Layout(object container, LayoutEventArgs layoutEventArgs)
            {
                owner_.updateAlignedLayout(null);
                return false;
            }
        }

        /// <summary>
        /// Places children by their TablePosition, or only target when it is non-null. Nothing
        /// happens until some position has been set, and children whose position is None are left
        /// where they are.
        /// </summary>
        private void updateAlignedLayout(Control target)
        {
            // コントロールの配置を整列する
            if (tableAligns_ != null)
            {
                // Works in logical units at origin (0,0). BaseBounds is the frozen size, or the
                // current Bounds before Freeze.
                Rectangle recBase = this.BaseBounds; // 親コントロールの論理矩形
                Padding offset = baseBoundsOffset_;
                recBase.Location = Point.Empty; // 論理座標

                // 親コントロールの矩形から、子の配置座標を設定する
                Rectangle alignBase = recBase.AddMargin(offset);

                // コントロールの配置設定
                foreach (var item in tableAligns_)
                {
                    // A non-null target restricts the pass to that single entry.
                    if (target != null && item.Key != target)
                        continue;

                    Control ctrl = item.Key;
                    bool empty = false;
                    Rectangle autoRec;

                    // Each cell is cut from the offset strips. The left column starts at x 0 with
                    // width offset.Left, the center column at alignBase.X with width
                    // alignBase.Width, and the right column at alignBase.Right with width
                    // offset.Right. Rows likewise start at 0, offset.Top and alignBase.Bottom. For
                    // example, MiddleRight is (alignBase.Right, offset.Top, offset.Right,
                    // alignBase.Height).
                    switch (item.Value)
                    {
                        case ControlAlignment.TopLeft:
                            autoRec = new Rectangle(recBase.X, recBase.Y, offset.Left, alignBase.Top);
                            break;
                        case ControlAlignment.TopCenter:
                            autoRec = new Rectangle(alignBase.X, recBase.Y, alignBase.Width, alignBase.Top);
                            break;
                        case ControlAlignment.TopRight:
                            autoRec = new Rectangle(alignBase.Right, recBase.Y, offset.Right, alignBase.Top);
                            break;
                        case ControlAlignment.MiddleLeft:
                            autoRec = new Rectangle(recBase.X, offset.Top, offset.Left, alignBase.Height);
                            break;
                        case ControlAlignment.MiddleCenter:
                            autoRec = new Rectangle(alignBase.X, offset.Top, alignBase.Width, alignBase.Height);
                            break;
                        case ControlAlignment.MiddleRight:
                            autoRec = new Rectangle(alignBase.Right, offset.Top, offset.Right, alignBase.Height);
                            break;
                        case ControlAlignment.BottomLeft:
                            autoRec = new Rectangle(recBase.X, alignBase.Bottom, offset.Left, offset.Bottom);
                            break;
                        case ControlAlignment.BottomCenter:
                            autoRec = new Rectangle(alignBase.X, alignBase.Bottom, alignBase.Width, offset.Bottom);
                            break;
                        case ControlAlignment.BottomRight:
                            autoRec = new Rectangle(alignBase.Right, alignBase.Bottom, offset.Right, offset.Bottom);
                            break;
                        // None, and any other value, leaves the control's bounds untouched.
                        default:
                            autoRec = Rectangle.Empty;
                            empty = true;
                            break;
                    }

                    if (!empty)
                    {
                        // 矩形
                        Rectangle ctrlRec = autoRec;
                        // The child's AlignmentMargin, kept in logical units, is applied inside
                        // its cell.
                        if (controlMargin_ != null && controlMargin_.ContainsKey(ctrl))
                        {
                            ctrlRec = autoRec.AddMargin(controlMargin_[ctrl]);
                        }

                        // Freezable children get the logical rectangle as BaseBounds. The real
                        // Bounds set below is that rectangle scaled by SizeRatio, so a 30×20 cell
                        // at ratio 2 becomes 60×40.
                        if (ctrl is IPSFreezableObject)
                            ((IPSFreezableObject)ctrl).BaseBounds = ctrlRec;

                        // 配置
                        ctrl.Bounds = ctrlRec.Multiply(SizeRatio);
                    }
                }
            }
        }
        #endregion
        #region 配置情報の取得/設定
        // TablePositionの管理
        Dictionary<Control, ControlAlignment> tableAligns_;

        #region アライメントプロパティの取得/設定
        /// <summary>
        /// Returns None for controls that were never given a position.
        /// </summary>
        [Editor(typeof(PSControlAlignmentEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DisplayName("TablePosition")]
        [DefaultValue(ControlAlignment.None)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ControlAlignment GetTablePosition(Control ctrl)
        {
            if (tableAligns_ != null && tableAligns_.ContainsKey(ctrl))
                return tableAligns_[ctrl];
            else
                return ControlAlignment.None;
        }

        /// <summary>
        /// Each alignment other than None may belong to one control only. Choosing one that another
        /// control holds throws, while giving a control its own current value again changes
        /// nothing. A changed value relays out only this control, and switching to None leaves it
        /// at its last bounds.
        /// </summary>
        public void SetTablePosition(Control ctrl, ControlAlignment controlAlignment)
        {
            // 親コントロールに対する配置の希望を登録する

            // もし既に配置済みのコントロールがあるなら、再登録はしない
            if (tableAligns_ == null)
            {
                // On first registration the dictionary is empty, so no conflict check is needed.
                tableAligns_ = new Dictionary<Control, ControlAlignment>();
            }
            else if (controlAlignment != ControlAlignment.None && tableAligns_.ContainsValue(controlAlignment) && GetTablePosition(ctrl) != controlAlignment)
            {
                throw new Exception(String.Format("ControlAlignment.{0} already used", controlAlignment.ToString()));
            }

            if (!tableAligns_.ContainsKey(ctrl))
            {
                tableAligns_.Add(ctrl, controlAlignment);
                updateAlignedLayout(ctrl);
            }
            else if (tableAligns_[ctrl] != controlAlignment)
            {
                tableAligns_[ctrl] = controlAlignment;
                updateAlignedLayout(ctrl);
            }
        }
        #endregion

        #endregion

        #region マージンプロパティの取得/設定
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [DefaultValue(typeof(Padding), "0,0,0,0")]
        [DisplayName("AlignmentMargin")]
        public Padding GetAlignmentMargin(Control ctrl)
        {

            // Stored margins are logical, and the getter returns them in display units. For
            // example, a stored 2 with SizeRatio 2 reads back as 4; before Freeze the value is
            // returned unchanged.
            if (controlMargin_ != null && controlMargin_.ContainsKey(ctrl))
                return controlMargin_[ctrl].Multiply(SizeRatio);
            else
                return Padding.Empty;
        }
        /// <summary>
        /// Converts the given display-unit margin to logical units by multiplying by 1/SizeRatio,
        /// then compares and stores it. Only a new entry or a changed value relays out the control.
        /// </summary>
        public void SetAlignmentMargin(Control ctrl, Padding margin)
        {
            if (controlMargin_ == null)
            {
                controlMargin_ = new Dictionary<Control, Padding>();
            }
            if (!controlMargin_.ContainsKey(ctrl))
            {
                controlMargin_.Add(ctrl, margin.Multiply(1.0f / SizeRatio));
                updateAlignedLayout(ctrl);
            }
            else if (controlMargin_[ctrl] != margin.Multiply(1.0f / SizeRatio))
            {
                // 相対座標から論理座標に
                controlMargin_[ctrl] = margin.Multiply(1.0f / SizeRatio);

                updateAlignedLayout(ctrl);
            }

        }
        #endregion
        #endregion

        #region IContainerControl (フォームでの自動フォーカス制御から外す)
        /// <summary>
        /// Only direct children are focused; for any other control the method returns false.
        /// </summary>
        bool IContainerControl.ActivateControl(Control active)
        {
            foreach (Control ctrl in this.Controls)
            {
                if (ctrl == active)
                {
                    ctrl.Focus();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports the first direct child whose Focused is true, or null. A focused control nested
        /// deeper is not found.
        /// </summary>
        Control IContainerControl.ActiveControl
        {
            get
            {
                foreach (Control ctrl in this.Controls)
                {
                    if (ctrl.Focused)
                        return ctrl;
                }
                return null;
            }
            set
            {
                // Focuses value only if it is a direct child; otherwise nothing happens.
                foreach (Control ctrl in this.Controls)
                {
                    if (ctrl == value)
                    {
                        ctrl.Focus();
                        break;
                    }
                }
            }
        }
        #endregion

        #region IPSFreezableObject
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Freezed { get; private set; }
        /// <summary>
        /// Set whenever SizeRatio is assigned and cleared at the end of OnResize, so children
        /// receive the new ratio on the next resize.
        /// </summary>
        bool sizeRatioChanged_;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float SizeRatio
        {
            get
            {
                // Reads 1 until Freeze, whatever value was assigned.
                if (Freezed)
                    return sizeRatio_;
                else
                    return 1.0f;
            }
            set {
                sizeRatio_ = value;
                sizeRatioChanged_ = true;
            }
        }

        Rectangle baseBounds_;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Rectangle BaseBounds
        {
            get
            {
                // Before Freeze this follows Bounds; afterwards it is the stored logical
                // rectangle.
                if (Freezed)
                    return baseBounds_;
                else
                    return Bounds;
            }
            set { baseBounds_ = value; }
        }

        /// <summary>
        /// Converts the panel's current state to logical units by dividing by sizeRatio. With ratio
        /// 2, Bounds 400×200 becomes BaseBounds 200×100 and an offset of 20 becomes 10. Children
        /// not already frozen are then frozen with the same ratio.
        /// </summary>
        public void Freeze(float sizeRatio)
        {
            // 子コントロールの縦横比も凍結する
            float revRatio = 1.0f / sizeRatio;
            // Once this is set, SizeRatio and BaseBounds report their stored values instead of 1
            // and Bounds.
            Freezed = true;
            BaseBounds = Bounds.Multiply(revRatio);
            SizeRatio = sizeRatio;

            baseBoundsOffset_ = baseBoundsOffset_.Multiply(revRatio);

            if (controlMargin_ != null)
            {
                // Keys are copied to a list because the dictionary cannot be modified while its
                // key collection is being enumerated.
                foreach (var ctrl in new List<Control>(controlMargin_.Keys))
                {
                    controlMargin_[ctrl] = controlMargin_[ctrl].Multiply(revRatio);
                }
            }

            foreach (var ctrl in this.Controls)
            {
                if (ctrl is IPSFreezableObject)
                {
                    IPSFreezableObject fo = ctrl as IPSFreezableObject;
                    if (!fo.Freezed)
                    {
                        fo.Freeze(sizeRatio);
                    }
                }
            }
        }

        public Size RatioOffset
        {
            // Always empty for this panel.
            get { return Size.Empty; }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            // Pushes the current ratio to freezable children only when it changed since the last
            // resize. The flag is cleared after base.OnResize.
            if (Freezed && sizeRatioChanged_)
            {
                // コントロールのスケーリングを更新する
                foreach (Control ctrl in Controls)
                {
                    if (ctrl is IPSFreezableObject)
                    {
                        ((IPSFreezableObject)ctrl).SizeRatio = SizeRatio;
                    }
                }
            }



            base.OnResize(eventargs);

            sizeRatioChanged_ = false;
        }
        #endregion
    }
}
