/*
 * A docked user control that works as a scalable view. Freeze records the client rectangle as base
 * bounds and freezes each freezable child at a size ratio. Afterwards, resizes are passed to a
 * FreezeLayoutEngine with a scale of new width over base width and a vertical offset that centres
 * the content. The background is painted once at base size by an IViewBackgroundPainter, scaled
 * into a client-sized cached bitmap with black bands above and below, and drawn from that cache.
 * Activation builds the cache and deactivation frees it. Arrow commands move focus between
 * children through FocusSelector, with FocusControlChanging as a veto hook.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Controls
{
    [ToolboxItem(false)]
    public class PSView : UserControl, IBackgroundPainter, IPSFreezableObject, IPSFreezableContainer
    {
        private FreezeLayoutEngine freezeLayout_;
        /// <summary>
        /// The cached client-sized background; null until built, rebuilt on resize and on
        /// background change, and locked while drawn.
        /// </summary>
        private Bitmap backgndImage_;
        IViewBackgroundPainter viewBkgndPainter_;
        PSFont psFont_;

        public PSView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            // This ratio is used by FreezeBounds, and also as SizeRatio when there is no layout
            // engine.
            DesignTimeLayoutRatio = 0.5f;
            if (PSDebug.IsDesignMode == false)
            {
                // Only at run time does the view fill its parent; in the designer it keeps its own
                // size.
                Dock = DockStyle.Fill;
            }
            freezeLayout_ = new FreezeLayoutEngine(this, true);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (backgndImage_ != null)
            {
                backgndImage_.Dispose();
            }
        }

        protected void FreezeBounds()
        {
            // Lets subclasses freeze at the designer-set ratio.
            Freeze(DesignTimeLayoutRatio);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Editor(typeof(daldenia.PSResourceLib.Controls.Design.PSFontEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public PSFont Font
        {
            get { return psFont_; }
            // Raises OnFontChanged on every set, even when the value is unchanged.
            set { psFont_ = value; OnFontChanged(EventArgs.Empty); }
        }

        public IViewBackgroundPainter ViewBackgroundPainter
        {
            get { return this.viewBkgndPainter_; }
            set { this.viewBkgndPainter_ = value; }
        }

        [DefaultValue(false)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool NoResizeUpdateLock { get; set; }

        public Size RatioOffset
        {
            get { return (freezeLayout_ == null) ? Size.Empty : (Size)freezeLayout_.RatioOffset; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool Freezed { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public float SizeRatio
        {
            get
            {
                return (freezeLayout_ == null) ? DesignTimeLayoutRatio : freezeLayout_.SizeRatio;
            }
            set
            {
                if (freezeLayout_ != null)
                    freezeLayout_.SizeRatio = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Rectangle BaseBounds
        {
            get
            {
                // Before Freeze, this is simply Bounds. After Freeze, it is the engine's base
                // rectangle, whose width OnResize divides by to get the scale.
                return (Freezed == false) ? this.Bounds : freezeLayout_.BaseBounds; 
            }
            set
            {
                if (Freezed) freezeLayout_.BaseBounds = value;
                else Bounds = value;
            }
        }

        public void Freeze(float sizeRatio)
        {
            freezeLayout_.SizeRatio = sizeRatio;
            // The base rectangle is the client rectangle at freeze time, with origin 0,0, so later
            // scaling is relative to this size.
            freezeLayout_.BaseBounds = this.ClientRectangle;
            freezeLayout_.ResetFreezedObjects();

            foreach (Control sub in Controls)
            {
                if (sub is IPSFreezableObject)
                {
                    IPSFreezableObject sf = sub as IPSFreezableObject;
                    // Only direct children in Controls are visited; each is frozen with the ratio
                    // just stored in the engine and then registered.
                    sf.Freeze(freezeLayout_.SizeRatio);
                    freezeLayout_.AddFreezedObject(sf);
                }
            }

            // Set last. Until then, OnControlAdded does not register new children, and BaseBounds
            // returns Bounds.
            Freezed = true;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        public float DesignTimeLayoutRatio { get; set; }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Children added after Freeze join the layout; a child that is already frozen keeps
            // its own ratio.
            if (PSDebug.IsDesignMode == false && this.Freezed)
            {
                if (e.Control is IPSFreezableObject)
                {
                    IPSFreezableObject sf = e.Control as IPSFreezableObject;
                    if (sf.Freezed == false)
                        sf.Freeze(freezeLayout_.SizeRatio);
                    freezeLayout_.AddFreezedObject(sf);
                }
            }
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);

            // At run time, removal unregisters the child whether or not the view has been frozen.
            if (PSDebug.IsDesignMode == false)
            {
                if (e.Control is IPSFreezableObject)
                {
                    IPSFreezableObject sf = e.Control as IPSFreezableObject;
                    freezeLayout_.RemoveFreezedObject(sf);
                }
            }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // redraw on vertical and horizontal resize
                cp.ClassStyle = 0x0001 | 0x0002;
                return cp;
            }
        }

        public virtual void OnViewActivated()
        {
            // The IME is turned off each time the view is activated.
            ImeMode = ImeMode.Disable;
            // The cache is built only if it is missing; deactivation disposes it, so reactivating
            // the view rebuilds it.
            if (backgndImage_ == null)
            {
                UpdateBackgroundImage();
            }
        }

        public virtual void OnViewDeactivated()
        {
            if (backgndImage_ != null)
            {
                backgndImage_.Dispose();
                backgndImage_ = null;
            }
        }

        public virtual bool OnPSCommand(PSCommandEventArgs e)
        {
            return OnPSCommand(e.Command);
        }

        public virtual bool OnPSCommand(PSCommands cmd)
        {
            switch (cmd)
            {
                case PSCommands.Up:
                case PSCommands.Down:
                case PSCommands.Left:
                case PSCommands.Right:
                    this.OnMoveFocus(cmd);
                    // Arrow commands count as handled even when FocusSelector finds no new
                    // control.
                    return true;
            }

            return false;
        }

        protected virtual void OnMoveFocus(PSCommands cmd)
        {
            FocusSelectResult res;
            if (FocusSelector.SelectNextFocusControl(this, cmd, out res))
            {
                if (res.NewFocusControl != null)
                {
                    // A true return from FocusControlChanging cancels the move; the default
                    // returns false and allows it.
                    if (this.FocusControlChanging(res.OldFocusControl, res.NewFocusControl) == false)
                    {
                        res.NewFocusControl.Focus();
                    }
                }
            }
        }

        protected virtual bool FocusControlChanging(Control oldFocusControl, Control newFocucsControl)
        {
            return false; // allow control focus changing
        }

        protected override void OnBackgroundImageChanged(EventArgs e)
        {
            // Rebuilds the cached background from the painter; OnPaintBackground draws that cache
            // rather than the control's own BackgroundImage.
            UpdateBackgroundImage();
        }

        protected override void OnResize(EventArgs e)
        {
            if (PSDebug.IsDesignMode == false)
            {
                if (freezeLayout_ != null)
                {
                    Rectangle crec = this.ClientRectangle;

                    // Zero-sized client areas are skipped, leaving the layout and cache as they
                    // were.
                    if (crec.Width > 0 && crec.Height > 0)
                    {
                        // Scale follows width only. Example: base 400x300 and client 800x700 give
                        // rat 2.0, height 600 and offset Y 50. A client of 800x500 gives offset
                        // -50, so the content extends past the top and bottom.
                        float rat = (float)crec.Width / BaseBounds.Width;
                        Point offset;
                        int height = crec.Width * BaseBounds.Height / BaseBounds.Width;
                        offset = new Point(0, (crec.Height - height) / 2);

                        // Without the lock, the background is rebuilt before the layout. Otherwise
                        // the layout runs first, and both steps happen inside a WindowUpdateLock
                        // scope that is disposed after them.
                        if (this.NoResizeUpdateLock)
                        {
                            UpdateBackgroundImage();
                            freezeLayout_.OnResize(offset, rat);
                        }
                        else
                        {
                            using (WindowUpdateLock wul = new WindowUpdateLock(this))
                            {
                                freezeLayout_.OnResize(offset, rat);
                                UpdateBackgroundImage();
                            }
                        }
                    }
                }
                else
                {
                    // With no engine, only the background is rebuilt.
                    UpdateBackgroundImage();
                }
            }

            // The base handler runs after the layout, so Resize handlers see children already
            // placed.
            base.OnResize(e);
        }

        public void UpdateBackgroundImage()
        {
            // Does nothing until Freeze has run and a painter is set, so the cache keeps its
            // previous content or stays null.
            if (Freezed && viewBkgndPainter_ != null)
            {
                Rectangle crec = this.ClientRectangle;

                if (crec.Width > 0 && crec.Height > 0)
                {
                    if (backgndImage_ != null)
                    {
                        backgndImage_.Dispose();
                    }

                    Rectangle rec = freezeLayout_.BaseBounds;

                    // Painted at base size into a temporary bitmap, then scaled. Example: base
                    // 400x300 and client 800x700 give imgSize 800x600 at y 50, with 50-pixel black
                    // bands at the top and bottom.
                    using (Bitmap bmp = new Bitmap(rec.Width, rec.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
                    {
                        using (Graphics g = Graphics.FromImage(bmp))
                        {
                            OnPaintBackgroundImage(g, rec);
                        }

                        backgndImage_ = new Bitmap(crec.Width, crec.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);

                        using (Graphics g = Graphics.FromImage(backgndImage_))
                        {
                            Size imgSize = new Size(crec.Width, crec.Width * rec.Height / rec.Width);
                            Rectangle imgRec = new Rectangle(0, (crec.Height - imgSize.Height) / 2,
                                                                      imgSize.Width, imgSize.Height);

                            // When the scaled image is taller than the client, imgRec.Top is
                            // negative, no bands are drawn, and the image is cropped.
                            if (imgSize.Height < crec.Height)
                            {
                                // need black masking
                                g.FillRectangle(Brushes.Black, new Rectangle(0, 0, imgRec.Width, imgRec.Top));
                                g.FillRectangle(Brushes.Black, new Rectangle(0, imgRec.Bottom, imgRec.Width, crec.Height - imgRec.Bottom));
                            }

                            g.DrawImage(bmp, imgRec,
                                new Rectangle(0, 0, rec.Width, rec.Height), GraphicsUnit.Pixel);
                        }
                    }
                }
            }
        }

        protected virtual void OnPaintBackgroundImage(Graphics g, Rectangle r)
        {
            if (viewBkgndPainter_ != null)
            {
                viewBkgndPainter_.Paint(g, r);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (PSDebug.IsDesignMode)
            {
                base.OnPaintBackground(e);
            }
            else
            {
                if (backgndImage_ != null)
                {
                    // Locks on the bitmap object, as PaintBackground does, and draws the part of
                    // the cache that matches the client rectangle.
                    lock (backgndImage_)
                        e.Graphics.DrawImage(backgndImage_, 0, 0, this.ClientRectangle, GraphicsUnit.Pixel);
                }
            }
        }

        /// <summary>
        /// Hands a child's background to it: rec is a region in this view's client coordinates, and
        /// that part of the cache is copied to g's origin. Fills black in the designer or when
        /// there is no cache, and always returns true.
        /// </summary>
        public virtual bool PaintBackground(Graphics g, Rectangle rec)
        {
            if (PSDebug.IsDesignMode || backgndImage_ == null)
            {
                g.FillRectangle(Brushes.Black, new Rectangle(0, 0, rec.Width, rec.Height));
            }
            else
            {
                lock (backgndImage_)
                {
                    Rectangle orec = new Rectangle(0, 0, rec.Width, rec.Height);
                    g.DrawImage(backgndImage_, orec, rec, GraphicsUnit.Pixel);
                }
            }

            return true;
        }
    }
}
