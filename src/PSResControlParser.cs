/*
 * Shared resource types. Two exception types report parse and lookup failures. ImageElement is a
 * rectangle within a bitmap that can be drawn at native size or scaled. There are also menu item,
 * menu paint and menu click data types, plus extension methods that scale a Padding or Rectangle
 * by a factor and add a margin to a rectangle.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;
using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib
{
    public class ResourceParseException : Exception
    {
        private XmlNode node_;

        public ResourceParseException(XmlNode n, string s, params object[] p)
            : base(string.Format(s, p) + " at " + n.OuterXml.ToString())
        {
            node_ = n; 
        }

        public XmlNode ErrorNode { get { return node_; } }
    }

    public class ResourceException : Exception
    {
        public ResourceException(string s, params object[] p)
            : base(string.Format(s, p))
        {}
    }

    public sealed class ImageElement
    {
        public string ID;
        public Bitmap Image;
        /// <summary>
        /// The part of Image this element covers; several elements can share one bitmap.
        /// </summary>
        public Rectangle Rect;

        public Padding Margin;

        public int X { get { return Rect.X; } }
        public int Y { get { return Rect.Y; } }

        public int Left { get { return Rect.Left; } }
        public int Top { get { return Rect.Top; } }
        public int Right { get { return Rect.Right; } }
        public int Bottom { get { return Rect.Bottom; } }

        public int Width { get { return Rect.Width; } }
        public int Height { get { return Rect.Height; } }

        public void Draw(Graphics g, Point pos)
        {
            // Draws only the Rect part of Image at pos, unscaled.
            g.DrawImage(Image, pos.X, pos.Y, Rect, GraphicsUnit.Pixel);
        }

        public void Draw(Graphics g, Rectangle rec)
        {
            // Scaled drawing into rec is delegated to GraphicsLib.DrawImage.
            GraphicsLib.DrawImage(g, rec, this);
        }
    }

    public class MenuItemPaintArgs : EventArgs
    {
        public Graphics Graphics;
        public Rectangle ItemBounds;
        public PSMenuItem MenuItem;
        public PSMenuItemStatus Status;
    }

    public class PSMenuItem
    {
        public ImageElement Image;
        public string Text;
        public bool Enable = true;
        public EventHandler Click;
        public EventHandler<MenuItemPaintArgs> OnPaint;
        public PSMenuItem[] SubMenu;

        public PSMenuItem() { }

        public PSMenuItem(string text, EventHandler click)
        {
            Text = text;
            Click = click;
        }

        public PSMenuItem(ImageElement image, string text, PSMenuItemStatus status, EventHandler click)
        {
            Image = image;
            Text = text;
            Click = click;
            // Enable is true unless the Disable flag is set; other status bits are ignored here.
            Enable = ((status & PSMenuItemStatus.Disable) == 0);
        }

        /// <summary>
        /// Returns a new instance on every get, so comparing a reference against Separator never
        /// matches; the item has text "-" and no click handler.
        /// </summary>
        public static PSMenuItem Separator { get { return new PSMenuItem("-", null); } }
    }

    public class MenuClickEventArgs : EventArgs
    {
        public MenuClickEventArgs(PSMenuItem mi)
        {
            this.MenuItem = mi;
        }

        public PSMenuItem MenuItem { get; private set; }
    }

    public static class PaddingExtensions
    {
        public static Padding Multiply(this Padding p, int rate)
        {
            return new Padding(p.Left * rate, p.Top * rate, p.Right * rate, p.Bottom * rate);
        }

        public static Padding Multiply(this Padding p, float rate)
        {
            // Each side is truncated toward zero; for example, Left 5 × 1.5 = 7.5 becomes 7.
            return new Padding((int)(p.Left * rate), (int)(p.Top * rate), (int)(p.Right * rate), (int)(p.Bottom * rate));
        }
    }

    public static class RectangleExtensions
    {
        /// <summary>
        /// Scales X, Y, Width and Height, each truncated toward zero like PaddingExtensions.Multiply.
        /// </summary>
        public static Rectangle Multiply(this Rectangle r, float rate)
        {
            return new Rectangle((int)(r.X * rate), (int)(r.Y * rate), (int)(r.Width * rate), (int)(r.Height * rate));
        }

        public static Rectangle AddMargin(this Rectangle r, Padding margin)
        {
            return GraphicsLib.AddMargin(r, margin);
        }
    }
}
