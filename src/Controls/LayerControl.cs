/*
 * A light button layer: one window hosts many drawn objects instead of one child control per
 * object. LayerControl forwards its mouse events to a LayerControlBase, which hit-tests the shared
 * object list and tracks which object is hovered and which is pressed. Each handler returns true
 * when that state changed, and only then does the control repaint. A left press on an object takes
 * mouse capture, so the matching release still arrives after the pointer leaves. The click is
 * raised on a release inside the pressed object's bounds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	internal class LayerControl : UserControl
	{
		private LayerControlBase layerCtrl_ = new LayerControlBase();

		public LayerControl()
		{
			// Double buffering avoids flicker from the Refresh calls made on hover changes, and
			// not being selectable keeps the control out of focus.
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			SetStyle(ControlStyles.Selectable, false);
		}

		public void Add(LayerObject obj)
		{
			layerCtrl_.Add(obj);
		}

		public void AddRange(IEnumerable<LayerObject> objs)
		{
			layerCtrl_.AddRange(objs);
		}

		public void Remove(LayerObject obj)
		{
			layerCtrl_.Remove(obj);
		}


		public void ResizeMinimumBounds()
		{
			this.Size = layerCtrl_.MinimumBounds;
		}


		public Size AutoLayout(bool vert, LayerControlLayoutAlign align)
		{
			return layerCtrl_.AutoLayout(vert, align);
		}


		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (layerCtrl_.OnMouseEnter())
			{
				this.Refresh();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (layerCtrl_.OnMouseLeave())
			{
				this.Refresh();
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (layerCtrl_.OnMouseDown(e))
			{
				this.Refresh();
				this.Capture = true;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (layerCtrl_.OnMouseMove(e))
			{
				this.Refresh();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (layerCtrl_.OnMouseUp(e))
			{
				this.Refresh();
				this.Capture = false;
			}
		}

		protected override void OnMouseCaptureChanged(EventArgs e)
		{
			base.OnMouseCaptureChanged(e);
			if (layerCtrl_.OnMouseCaptureChanged())
			{
				this.Refresh();
			}
		}


		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (this.DesignMode)
			{
				base.OnPaintBackground(e);
				return;
			}
			GraphicsLib.PaintBackground(e.Graphics, this);
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			PaintObjects(e.Graphics);
		}
		public void PaintObjects(Graphics g)
		{
			if (this.DesignMode)
			{
				Color color = Color.FromArgb(0x00, 0x60, 0x80);
				GraphicsLib.DrawDesignModeClassInfo(g, this, color, false);
				return;
			}

			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			layerCtrl_.OnPaint(g);
		}
	}


	public class LayerControlBase
	{
		/// <summary>
		/// Painting and hit testing both follow insertion order.
		/// </summary>
		private List<LayerObject> objects_ = new List<LayerObject>();
		/// <summary>
		/// At most one object is highlighted at a time, because OnMouseMove clears the old one
		/// before setting a new one; null means none.
		/// </summary>
		private LayerObject hiliteObj_;
		private LayerObject pressObj_;

		internal Size MinimumBounds
		{
			get
			{
				// Example: bounds (10,0,20,20) and (40,5,10,10) union to (10,0,40,20), giving
				// 40x20; only the size is returned, not the union's offset from the origin. With
				// no objects the result is 0x0.
				if (objects_.Count > 0)
				{
					Rectangle ret = objects_[0].Bounds;
					for (int i = 1; i < objects_.Count; ++i)
					{
						ret = Rectangle.Union(ret, objects_[i].Bounds);
					}
					return ret.Size;
				}
				return new Size();
			}
		}


		public LayerControlBase()
		{
		}

		public void Add(LayerObject obj)
		{
			objects_.Add(obj);
		}

		public void AddRange(IEnumerable<LayerObject> objs)
		{
			objects_.AddRange(objs);
		}

		public void Remove(LayerObject obj)
		{
			objects_.Remove(obj);
		}


		internal Size AutoLayout(bool vert, LayerControlLayoutAlign align)
		{
			// The first pass finds the widest and tallest object, so alignment on the cross axis
			// has a common extent.
			Size maxSize = new Size();
			foreach (LayerObject obj in objects_)
			{
				maxSize.Width = Math.Max(maxSize.Width, obj.Width);
				maxSize.Height = Math.Max(maxSize.Height, obj.Height);
			}
			int offset = 0;
			int pos;
			// Example, vertical with Center and sizes 40x10 and 20x30: the first object goes to
			// (0,0) and the second to x=(40-20)/2=10, y=10, and 40x40 is returned. An unknown
			// align throws only when at least one object exists.
			for (int i = 0; i < objects_.Count; ++i)
			{
				Size size = objects_[i].Size;
				if (vert)
				{
					switch (align)
					{
					case LayerControlLayoutAlign.Near: pos = 0; break;
					case LayerControlLayoutAlign.Center: pos = (maxSize.Width - size.Width) / 2; break;
					case LayerControlLayoutAlign.Far: pos = maxSize.Width - size.Width; break;
					default: throw new ArgumentException();
					}
					objects_[i].Bounds = new Rectangle(pos, offset, size.Width, size.Height);
				}
				else
				{
					switch (align)
					{
					case LayerControlLayoutAlign.Near: pos = 0; break;
					case LayerControlLayoutAlign.Center: pos = (maxSize.Height - size.Height) / 2; break;
					case LayerControlLayoutAlign.Far: pos = maxSize.Height - size.Height; break;
					default: throw new ArgumentException();
					}
					objects_[i].Bounds = new Rectangle(offset, pos, size.Width, size.Height);
				}
				offset += vert ? size.Height : size.Width;
			}
			return vert ? new Size(maxSize.Width, offset) : new Size(offset, maxSize.Height);
		}


		public bool OnMouseEnter()
		{
			return false;
		}

		public bool OnMouseLeave()
		{
			if (hiliteObj_ != null)
			{
				hiliteObj_.Hilite = false;
				hiliteObj_ = null;
				return true;
			}
			return false;
		}

		public bool OnMouseDown(MouseEventArgs arg)
		{
			if (arg.Button == MouseButtons.Left)
			{
				// A press on a disabled object still returns true, so the caller repaints and
				// captures, but no object becomes pressed.
				LayerObject obj = getPosObject(arg.Location);
				if (obj != null)
				{
					if (obj.Enabled)
					{
						obj.Press = true;
						pressObj_ = obj;
					}
					return true;
				}
			}
			return false;
		}

		public bool OnMouseMove(MouseEventArgs arg)
		{
			bool ret = false;
			// Hover tracking is skipped while an object is pressed.
			if (pressObj_ == null)
			{
				LayerObject obj = getPosObject(arg.Location);
				if (hiliteObj_ != null)
				{
					// Staying over the same object needs no repaint.
					if (obj == hiliteObj_)
					{
						return false;
					}
					else
					{
						hiliteObj_.Hilite = false;
						hiliteObj_ = null;
						ret = true;
					}
				}
				// Moving onto a disabled object clears the old highlight without setting a new
				// one.
				if (obj != null && obj.Enabled)
				{
					obj.Hilite = true;
					hiliteObj_ = obj;
					ret = true;
				}
			}
			return ret;
		}

		public bool OnMouseUp(MouseEventArgs arg)
		{
			if (arg.Button == MouseButtons.Left)
			{
				LayerObject obj = pressObj_;
				if (pressObj_ != null)
				{
					pressObj_.Press = false;
					pressObj_ = null;
					// The click fires only if the release lands inside the pressed object while it
					// is still enabled, so releasing elsewhere cancels it.
					if (obj.Enabled && obj.Bounds.Contains(arg.Location))
					{
						obj.RaiseClick();
					}
					return true;
				}
			}
			return false;
		}


		public bool OnMouseCaptureChanged()
		{
			// Losing capture clears both press and highlight, so no object keeps a pressed or
			// hovered look.
			bool ret = false;
			if (pressObj_ != null)
			{
				pressObj_.Press = false;
				pressObj_ = null;
				ret = true;
			}
			if (hiliteObj_ != null)
			{
				hiliteObj_.Hilite = false;
				hiliteObj_ = null;
				ret = true;
			}
			return ret;
		}


		public void OnPaint(Graphics g)
		{
			foreach (LayerObject obj in objects_)
			{
				obj.OnPaint(g);
			}
		}


		private LayerObject getPosObject(Point pos)
		{
			// Where bounds overlap, the first matching object in list order wins.
			foreach (LayerObject obj in objects_)
			{
				if (obj.Bounds.Contains(pos))
				{
					return obj;
				}
			}
			return null;
		}
	}
}
