/*
 * A horizontal slider whose value is clamped to Minimum..Maximum. A mouse press or drag maps the
 * pointer's X, in frozen base coordinates, to a value, and Left/Right commands step it by
 * SmallChange. Every change goes through setValue, which clamps, raises ValueChanged and repaints.
 * ResourceChanged loads the background, value-bar and knob images with fallbacks, and widens the
 * side margins by half the knob width so the knob centre can reach both track ends. Painting draws
 * the background, clips the value image to the filled part, then places the knob at the value's X.
 */
using System;
using System.Linq;
using daldenia.PSResourceLib.Drawing;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
namespace daldenia.PSResourceLib.Controls
{
    [DefaultEvent("ValueChanged")]
    public class PSSliderBar : PSControl, IPSCommandReceiver
    {
        private int minValue_ = 0;
        private int maxValue_ = 100; 
        private int curValue_ = 0; 
        private bool nowDragging_ = false;
        /// <summary>
        /// When set, the background is still drawn, but the value bar and knob are hidden.
        /// </summary>
        private bool softDisable_ = false;

        private ImageElement[] bkgndImage_;
        private ImageElement[] valueImage_;
        private ImageElement[] knobImage_;
        private ImageElement focusBorderImage_;
        private Padding sliderMargin_;
        private Padding valueOffset_;

        public event EventHandler ValueChanged;

        public PSSliderBar()
        {
            DefaultResourceName = "SliderBar";
            SetControlOption(PSControlOption.NeedHilite, true);
        }

        protected override void ResourceChanged(ResControl rc)
        {
            // Passing false makes GetImages return null in the slot of a missing name, so the
            // indexes stay fixed: 0 normal, 1 focused, 2 disabled.
            bkgndImage_ = rc.GetImages(new string[] { "bkgnd_nrm", "bkgnd_focus", "bkgnd_dis" }, false);
            if (bkgndImage_[1] == null) bkgndImage_[1] = bkgndImage_[0];
            if (bkgndImage_[2] == null) bkgndImage_[2] = bkgndImage_[0];

            valueImage_ = rc.GetImages(new string[] { "value_nrm", "value_focus" }, false);
            if (valueImage_[1] == null) valueImage_[1] = valueImage_[0];

            knobImage_ = rc.GetImages(new string[] { "knob_nrm", "knob_hil", "knob_prs" }, false);
            if (knobImage_[1] == null) knobImage_[1] = knobImage_[0];
            // Pressed falls back to hilite only after hilite has been filled from normal, so the
            // chain is normal → hilite → pressed.
            if (knobImage_[2] == null) knobImage_[2] = knobImage_[1];

            sliderMargin_ = rc.Props.GetMargin("margin", Padding.Empty);
            if (knobImage_[0] != null)
            {
                // The knob width splits across both sides, with the right side rounding up; for
                // example, width 15 adds 7 on the left and 8 on the right.
                this.sliderMargin_.Left += knobImage_[0].Rect.Width / 2;
                this.sliderMargin_.Right += (knobImage_[0].Rect.Width + 1) / 2;
            }

            valueOffset_ = rc.Props.GetMargin("valueOffset", Padding.Empty);

            // border

            focusBorderImage_ = (rc.HasImage("focusBorder")) ? rc.GetImage("focusBorder") : null;
        }

        /// <summary>
        /// Defaults to 0, so Left/Right commands change nothing until it is set.
        /// </summary>
        public int SmallChange { get; set; }

        [DefaultValue(0)]
        public int Minimum
        {
            get { return minValue_; }
            set
            {
                if (value != minValue_)
                {
                    if (value > this.Maximum) throw new ArgumentException();
                    minValue_ = value;
                    // Re-clamps the current value into the new range, which can raise
                    // ValueChanged.
                    this.setValue(this.Value);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool SoftDisable
        {
            get { return softDisable_; }
            set 
            {
                if (softDisable_ != value)
                {
                    softDisable_ = value;
                    Invalidate();
                }
            }
        }

        [DefaultValue(100)]
        public int Maximum
        {
            get { return maxValue_; }
            set
            {
                if (value != maxValue_)
                {
                    if (value < this.Minimum) throw new ArgumentException();
                    maxValue_ = value;
                    this.setValue(this.Value);
                }
            }
        }

        [DefaultValue(0)]
        public int Value
        {
            get { return curValue_; }
            set
            {
                // Out-of-range values are clamped by setValue; for example, 150 with Maximum 100
                // stores 100.
                if (value != curValue_)
                {
                    this.setValue(value);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                // With an empty range (Maximum == Minimum), a click neither sets the value nor
                // starts a drag.
                if (Maximum > Minimum)
                {
                    // ToFreezedPoint converts to the base coordinate space that posToValue
                    // measures against BaseBounds.
                    setValue(posToValue(this.ToFreezedPoint(e.Location).X));
                    nowDragging_ = true;
                    Capture = true;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (nowDragging_)
            {
                if (Maximum > Minimum)
                {
                    setValue(posToValue(this.ToFreezedPoint(e.Location).X));
                }
            }
        }

        private int posToValue(int x)
        {
            if (Maximum > Minimum)
            {
                Rectangle baseRect = this.BaseBounds;
                int stepWidth = (baseRect.Width - sliderMargin_.Horizontal) / (this.Maximum - this.Minimum);
                // Adding half a step rounds to the nearest value. Example: BaseBounds width 220,
                // margin horizontal 20 and range 0..100 give track 200 and stepWidth 2. An x of
                // Left+101 gives 100*(101+1)/200 = 51. Results outside the range are clamped later
                // by setValue.
                return Minimum + ((this.Maximum - this.Minimum) * (x - sliderMargin_.Left + stepWidth / 2)) / (baseRect.Width - sliderMargin_.Horizontal);
            }
            return Minimum;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (nowDragging_)
            {
                nowDragging_ = false;
                Capture = false;
            }
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            // Any loss of capture ends the drag, so the knob stops following the pointer and is no
            // longer drawn as pressed.
            this.nowDragging_ = false;
            Capture = false; 
        }

        public PSCommandResult OnPSCommand(PSCommandEventArgs e)
        {
            PSCommands cmd = e.Command;
            switch(cmd)
            {
                case PSCommands.Left:
                    // Goes through the Value setter, so stepping past either end stops at the
                    // bound.
                    Value -= SmallChange;
                    return PSCommandResult.Executed;
                case PSCommands.Right:
                    Value += SmallChange;
                    return PSCommandResult.Executed;
            }
            // Other commands are reported as not executed so the caller can handle them.
            return PSCommandResult.NotExecuted;
        }

        protected override void OnPaintFullImage(Graphics g, Rectangle rec)
        {
            if (this.Focused && focusBorderImage_ != null)
            {
                GraphicsLib.DrawImage(g, rec, focusBorderImage_);
            }
            // sliderMargin_ already includes the half knob widths added in ResourceChanged.
            Rectangle innerRec = GraphicsLib.AddMargin(rec, sliderMargin_);
            drawSlider(g, rec, innerRec);
        }

        private void drawSlider(Graphics g, Rectangle rec, Rectangle innerRec)
        {
            ImageElement bkg, vim, kim;
            if (this.Enabled == false)
            {
                bkg = bkgndImage_[2];
                vim = valueImage_[1];
                // A disabled slider gets no knob image.
                kim = null;
            }
            else
            {
                if (this.Focused)
                {
                    bkg= bkgndImage_[1];
                }
                else
                {
                    bkg = bkgndImage_[0];
                }
                vim = valueImage_[0];
                if (nowDragging_) kim = knobImage_[2];
                else if (Hilite) kim = knobImage_[1];
                else kim = knobImage_[0];
            }

            // draw background
            Rectangle bkgRec = innerRec;
            // The background strip keeps its native height and is centred vertically inside
            // innerRec.
            bkgRec.Y += (bkgRec.Height - bkg.Rect.Height) / 2;
            bkgRec.Height = bkg.Rect.Height;

            Rectangle trc;
            int x_limit;
            
            if (Maximum - Minimum > 0)
            {
                // Example: Left margin 17, innerRec width 200 and value 25 in range 0..100 give 17
                // + 200*25/100 = 67.
                x_limit = sliderMargin_.Left + innerRec.Width * (this.Value - this.Minimum) / (this.Maximum - this.Minimum);
            }
            else
            {
                // With an empty range, x_limit 0 leaves the value bar empty, and the knob check
                // below skips drawing it.
                x_limit = 0;
            }

            GraphicsLib.DrawImage(g, rec, bkg);

            if (Enabled && SoftDisable == false)
            {
                // draw value bar
                trc = rec;
                // The value image is laid out over the whole rectangle but clipped to x_limit, so
                // only the filled part shows.
                trc.Width = x_limit;

                using (new GraphicsLib.ClipRegionHolder(g, trc))
                {
                    Rectangle vrec = GraphicsLib.AddMargin(rec, valueOffset_);
                    GraphicsLib.DrawImage(g, vrec, vim);
                }

                if (kim != null && this.Maximum > this.Minimum)
                {
                    trc = new Rectangle();
                    trc.Size = kim.Rect.Size;
                    // The knob is centred horizontally on x_limit and vertically on the background
                    // strip.
                    trc.X = x_limit - kim.Rect.Width / 2;
                    trc.Y = bkgRec.Y + bkgRec.Height / 2 - trc.Height / 2;
                    g.DrawImage(kim.Image, trc, kim.Rect, GraphicsUnit.Pixel);
                }
            }
        }

        private void setValue(int v)
        {
            // Clamps first. ValueChanged fires and Refresh repaints synchronously only when the
            // stored value actually changes.
            v = Math.Max(minValue_, Math.Min(v, maxValue_));
            if (v != curValue_)
            {
                curValue_ = v;
                if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
                this.Refresh();
            }
        }
    }
}
