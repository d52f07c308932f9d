/*
 * Paints a label as an optional state-dependent background image with a text string over it, both
 * configured once from a ResControl's images and properties. OnPaint picks the image from Enabled,
 * Press and Hilite, then draws Text inside Bounds using a StringFormat built from the align,
 * valign and nowrap properties.
 */
using daldenia.PSResourceLib.Drawing;
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Text;

namespace daldenia.PSResourceLib.Controls
{
    public class LayerLabel : LayerObject
    {
        private ImageElement[] img_;
        private PSFont font_;
        private Brush textBrush_;
        private StringFormat strFmt_;

        public LayerLabel(ResControl rc) : base(rc)
        {
            if (rc.HasImage("nrm"))
            {
                // The slots hold the normal, highlight, pressed and disabled images. A missing
                // highlight or disabled image falls back to normal, and a missing pressed image
                // falls back to the highlight slot, which may itself already be normal.
                img_ = new ImageElement[4];
                img_[0] = rc.GetImage("nrm");
                img_[1] = rc.HasImage("hil") ? rc.GetImage("hil") : img_[0];
                img_[2] = rc.HasImage("prs") ? rc.GetImage("prs") : img_[1];
                img_[3] = rc.HasImage("dis") ? rc.GetImage("dis") : img_[0];
            }

            font_ = rc.Props.GetFont("textFont");
            if (rc.Props.HasProperty(PropertyType.String, "text"))
            {
                Text = rc.Props.GetString("text");
            }

            textBrush_ = rc.Props.GetBrush("textBrush");

            strFmt_ = new StringFormat();
            // With HotkeyPrefix.None, an ampersand in Text is drawn literally rather than as an
            // underline marker.
            strFmt_.HotkeyPrefix = HotkeyPrefix.None;
            if (rc.Props.HasProperty(PropertyType.Int, "align"))
            {
                // Only the sign of the value matters: negative gives Near, positive gives Far and
                // zero gives Center, so an align of 5 gives Far. If the property is absent, the
                // StringFormat default stays.
                int i = rc.Props.GetInt("align");
                if (i < 0)
                {
                    strFmt_.Alignment = StringAlignment.Near;
                }
                else if (i > 0)
                {
                    strFmt_.Alignment = StringAlignment.Far;
                }
                else
                {
                    strFmt_.Alignment = StringAlignment.Center;
                }
            }
            if (rc.Props.HasProperty(PropertyType.Int, "valign"))
            {
                int i = rc.Props.GetInt("valign");
                if (i < 0)
                {
                    strFmt_.LineAlignment = StringAlignment.Near;
                }
                else if (i > 0)
                {
                    strFmt_.LineAlignment = StringAlignment.Far;
                }
                else
                {
                    strFmt_.LineAlignment = StringAlignment.Center;
                }
            }
            // Any nonzero nowrap value sets NoWrap, keeping the text on one line within Bounds.
            if (rc.Props.HasProperty(PropertyType.Int, "nowrap") && rc.Props.GetInt("nowrap") != 0)
            {
                strFmt_.FormatFlags |= StringFormatFlags.NoWrap;
            }
        }

        public string Text { get; set; }

        public override void OnPaint(Graphics g)
        {
            if (img_ != null)
            {
                // Disabled outranks pressed and pressed outranks highlight, so a disabled label
                // never shows the pressed image.
                if (!Enabled)
                {
                    GraphicsLib.DrawImage(g, Bounds, img_[3]);
                }
                else if (Press)
                {
                    GraphicsLib.DrawImage(g, Bounds, img_[2]);
                }
                else if (Hilite)
                {
                    GraphicsLib.DrawImage(g, Bounds, img_[1]);
                }
                else
                {
                    GraphicsLib.DrawImage(g, Bounds, img_[0]);
                }
            }

            // The image is drawn first so the text lands on top. Text is skipped when there is no
            // font or Text is null or empty.
            if (font_ != null && !string.IsNullOrEmpty(Text))
            {
                g.DrawString(Text, font_, textBrush_, Bounds, strFmt_);
            }
        }
    }
}
