/*
 * Draws a button from up to five resource images, one per state, and tracks a pressed flag set by
 * the left mouse button or by Space and Enter. ResourceChanged loads the images and fills missing
 * ones from others, the input handlers set or clear press_ and repaint, and drawObject picks the
 * image for the current state. A keyboard click is raised only when the matching key down set
 * press_ and nothing cleared it before the key up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Design = System.ComponentModel.Design;

using daldenia.PSResourceLib.Controls.Design;

using System.ComponentModel;

namespace daldenia.PSResourceLib.Controls
{
    [DefaultEvent("Click")]
    public class PSImageButton : PSControl
    {
        /// <summary>
        /// Set by a left mouse down or a Space/Enter key down and cleared on release, lost focus or
        /// capture change; OnKeyUp raises Click only if it is still set.
        /// </summary>
        bool press_;

        /// <summary>
        /// Images per state in the order nrm, hil, focus, prs, dis, indexed 0 to 4 by drawObject;
        /// after ResourceChanged no slot is null.
        /// </summary>
        ImageElement[] nrmImgs_;

        public PSImageButton()
        {
            SetControlOption(PSControlOption.NeedHilite, true);
        }

        protected override void ResourceChanged(ResControl rc)
        {
            // The result is read by position, so slot i belongs to the i-th name passed here.
            nrmImgs_ = rc.GetImages(new string[] { "nrm", "hil", "focus", "prs", "dis" }, false);
            if (nrmImgs_[0] == null)
            {
                throw new ResourceException("PSImageButton nrm image not found");
            }
            if (nrmImgs_[1] == null) nrmImgs_[1] = nrmImgs_[0];
            if (nrmImgs_[2] == null) nrmImgs_[2] = nrmImgs_[0];
            // Runs after slot 1 is filled, so a missing prs image becomes hil if that exists, else
            // nrm.
            if (nrmImgs_[3] == null) nrmImgs_[3] = nrmImgs_[1];
            if (nrmImgs_[4] == null) nrmImgs_[4] = nrmImgs_[0];
            Invalidate();
        }

        /// <summary>
        /// 画像面積内を透過可能にするかどうか
        /// Falseだと画像面積はマウスの反応エリアになる
        /// Trueにするとマウスの反応エリアを画像のα値で行う。
        /// </summary>
        [DefaultValue(false)]
        public bool OpaqueImage
        {
            get { return this.OpaqueFullImage; }
            set { this.SetControlOption(PSControlOption.OpaqueFullImage, value); }
        }

        /// <summary>
        /// 画像のリサイズを行わず、マージンとコントロールサイズをそのまま使うかどうか
        /// Falseはマージンの中だけを伸ばす
        /// Trueはマージンを用いない。
        /// </summary>
        [DefaultValue(false)]
        public bool NoResize
        {
            // The DirectDrawing option also decides whether OnPaintFullImage or OnPaintOverImage
            // draws the image.
            get { return this.DirectDrawing; }
            set { this.SetControlOption(PSControlOption.DirectDrawing, value); }
        }

        /// <summary>
        /// Re-declared with new only to attach the multiline editor and designer attributes; reads
        /// and writes go straight to the base property.
        /// </summary>
        [EditorAttribute(typeof(PSMultilineTextEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Browsable(true)]
        [DefaultValue("")]
        public new string ToolTipText { get { return base.ToolTipText; } set { base.ToolTipText = value; } }

        protected override void OnLostFocus(EventArgs e)
        {
            // Clearing the pressed state here keeps a key release after focus has moved from
            // raising Click.
            press_ = false;
            Capture = false;
            base.OnLostFocus(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool doInv = false;
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
            {
                press_ = true;
                doInv = true;
            }

            base.OnKeyDown(e);

            if (doInv)
            {
                Invalidate();
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            bool doInv = false;
            if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter)
            {
                if (press_)
                {
                    press_ = false;
                    OnClick(EventArgs.Empty);
                    doInv = true;
                }
            }

            base.OnKeyUp(e);
            if (doInv)
            {
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            bool doInv = false;
            if (e.Button == MouseButtons.Left)
            {
                press_ = true;
                Capture = true;
                doInv = true;
            }
            base.OnMouseDown(e);
            if (doInv)
            {
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            bool doInv = false;
            if (e.Button == MouseButtons.Left)
            {
                if (press_)
                {
                    press_ = false;
                    doInv = true;
                }
                Capture = false;
            }
            base.OnMouseUp(e);
            if (doInv)
            {
                Invalidate();
            }
        }

        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            bool doInv = false;
            // If capture moves away while pressed, the button drops back to its unpressed look.
            if (press_)
            {
                press_ = false;
                doInv = true;
            }
            base.OnMouseCaptureChanged(e);
            if (doInv)
            {
                Invalidate();
            }
        }

        protected override void OnPaintFullImage(Graphics g, Rectangle rec)
        {
            // Exactly one of the two paint hooks draws, chosen by DirectDrawing, so each paint
            // draws the image once.
            if (!this.DirectDrawing)
            {
                this.drawObject(g, rec);
            }
        }

        protected override void OnPaintOverImage(Graphics g, Rectangle rec, float sizeRate)
        {

            if (this.DirectDrawing)
            {
                this.drawObject(g, rec);
            }
        }

        private void drawObject(Graphics g, Rectangle rec)
        {
            int index;
            // Priority is disabled, pressed, focused, highlighted, normal: a focused button held
            // down shows prs (index 3), and a disabled one shows dis.
            if (!this.Enabled) index = 4;
            else if (press_) index = 3;
            else if (Focused) index = 2;
            else if (this.Hilite) index = 1;
            else index = 0;
            GraphicsLib.DrawImage(g, rec, this.nrmImgs_[index]);
        }
    }
}
