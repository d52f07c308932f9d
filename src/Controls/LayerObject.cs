/*
 * A drawable, clickable region used by LayerControlBase. LayerObject holds bounds and the Enabled,
 * Hilite and Press flags that the base class toggles. LayerButton paints one of four resource
 * images chosen from those flags.
 */
using System;
using System.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	public class LayerObject
	{
		/// <summary>
		/// Rectangle is a struct, so the X, Y, Width, Height, Location and Size setters write this
		/// field directly; assigning through the Bounds getter would change only a copy.
		/// </summary>
		private Rectangle bounds_ = new Rectangle(0, 0, 0, 0);

		public event EventHandler Click;

		public LayerObject(ResControl rc)
		{
			Bounds = rc.Bounds;
			Enabled = true;
		}


		public bool Enabled { get; set; }
		public bool Hilite { get; set; }
		public bool Press { get; set; }


		public Rectangle Bounds
		{
			get { return bounds_; }
			set { bounds_ = value; }
		}

		public int X
		{
			get { return Bounds.X; }
			set { bounds_.X = value; }
		}

		public int Y
		{
			get { return Bounds.Y; }
			set { bounds_.Y = value; }
		}

		public int Width
		{
			get { return Bounds.Width; }
			set { bounds_.Width = value; }
		}

		public int Height
		{
			get { return Bounds.Height; }
			set { bounds_.Height = value; }
		}

		public Point Location
		{
			get { return Bounds.Location; }
			set { bounds_.Location = value; }
		}

		public Size Size
		{
			get { return Bounds.Size; }
			set { bounds_.Size = value; }
		}


		public virtual void OnPaint(Graphics g)
		{
		}


		public void RaiseClick()
		{
			if (Click != null)
			{
				Click(this, EventArgs.Empty);
			}
		}
	}


	public class LayerButton : LayerObject
	{
		private ImageElement[] img_;

		public LayerButton(ResControl rc)
			: base(rc)
		{
			img_ = new ImageElement[4];
			img_[0] = rc.GetImage("nrm");
			// Missing state images fall back: highlight to normal, pressed to highlight (and so to
			// normal), and disabled to normal.
			img_[1] = rc.HasImage("hil") ? rc.GetImage("hil") : img_[0];
			img_[2] = rc.HasImage("prs") ? rc.GetImage("prs") : img_[1];
			img_[3] = rc.HasImage("dis") ? rc.GetImage("dis") : img_[0];
		}


		public override void OnPaint(Graphics g)
		{
			// The order of precedence is disabled, then pressed, then highlighted, then normal.
			if (Enabled == false)
			{
				GraphicsLib.DrawImage(g, Bounds, img_[3]);
				return;
			}
			if (Press)
			{
				GraphicsLib.DrawImage(g, Bounds, img_[2]);
				return;
			}
			if (Hilite)
			{
				GraphicsLib.DrawImage(g, Bounds, img_[1]);
				return;
			}
			GraphicsLib.DrawImage(g, Bounds, img_[0]);
		}
	}
}
