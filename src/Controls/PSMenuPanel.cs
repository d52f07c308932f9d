using System;
using System.Drawing;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// The popup menu control: hosts a PSStandardMenu drawn at design size and scaled by the
	/// size ratio, passes mouse and commands to it and acts on its results.
	/// A sub-menu opens as another panel to the left of this one.
	/// </summary>
	internal class PSMenuPanel : Control, IMenuPanel, IMenuParent
	{
		private IMenuParent owner_;
		private float ratio_;
		private PSStandardMenu menu_;
		private Size menuSize_;
		private PSMenuPanel sub_;

		internal PSMenuPanel(IMenuParent owner, bool isRoot, float sizeRatio)
		{
			owner_ = owner;
			ratio_ = sizeRatio;
			menu_ = new PSStandardMenu(this, isRoot);
			Visible = false;
			DoubleBuffered = true;
			BackColor = Color.FromArgb(32, 32, 32);
		}

		/// <summary>
		/// Sets the items and sizes the panel to them.
		/// </summary>
		internal void AttachMenuItems(PSMenuItem[] items)
		{
			menu_.AttachMenuItems(items);
			using (Graphics g = CreateGraphics())
			{
				g.ScaleTransform(ratio_, ratio_);
				menuSize_ = menu_.MeasureItems(g);
			}
			Size = Size.Ceiling(new SizeF(menuSize_.Width * ratio_, menuSize_.Height * ratio_));
		}

		/// <summary>
		/// Closes the whole menu, this panel's parents included.
		/// </summary>
		internal void CloseMenu()
		{
			PSMenuPanel parent = owner_ as PSMenuPanel;
			if (parent != null)
			{
				parent.CloseMenu();
			}
			else
			{
				CloseOwn();
			}
		}

		/// <summary>
		/// Whether a screen point lies on this panel or on an open sub-menu.
		/// </summary>
		internal bool PointInMenu(Point screenPoint)
		{
			return RectangleToScreen(ClientRectangle).Contains(screenPoint)
				|| (sub_ != null && sub_.PointInMenu(screenPoint));
		}

		public bool ProcessCommand(PSCommands cmd)
		{
			return (sub_ != null) ? sub_.ProcessCommand(cmd) : act(menu_.OnPSCommand(cmd));
		}

		/// <summary>
		/// Closes this panel and its sub-menu, and tells the owner.
		/// </summary>
		public void CloseOwn()
		{
			if (sub_ != null)
			{
				sub_.CloseOwn();
			}
			Visible = false;
			owner_.MenuClosed();
		}

		void IMenuParent.MenuClosed()
		{
			sub_.Dispose();
			sub_ = null;
			Focus();
			Invalidate();
		}

		private bool act(MenuEventResult result)
		{
			switch (result)
			{
			case MenuEventResult.NeedRefresh:
				Invalidate();
				break;
			case MenuEventResult.CloseMenu:
				CloseMenu();
				break;
			case MenuEventResult.DetectItem:
				PSMenuItem[] subItems = menu_.SelectedItem.SubMenu;
				if (subItems != null)
				{
					openSubMenu(subItems);
				}
				else
				{
					CloseMenu();
					menu_.DetectItem();
				}
				break;
			}
			return result != MenuEventResult.Ignore;
		}

		private void openSubMenu(PSMenuItem[] items)
		{
			if (sub_ != null)
			{
				sub_.CloseOwn();
			}
			sub_ = new PSMenuPanel(this, false, ratio_);
			sub_.AttachMenuItems(items);
			sub_.Location = new Point(Math.Max(0, Left - sub_.Width), Top);
			Parent.Controls.Add(sub_);
			sub_.Show();
			Invalidate();
		}

		private MouseEventArgs unscale(MouseEventArgs e)
		{
			return new MouseEventArgs(e.Button, e.Clicks, (int)(e.X / ratio_), (int)(e.Y / ratio_), e.Delta);
		}

		#region Overrides
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
			{
				BringToFront();
				Focus();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.ScaleTransform(ratio_, ratio_);
			menu_.OnPaint(e.Graphics, new Rectangle(Point.Empty, menuSize_));
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			act(menu_.OnMouseEnter());
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			act(menu_.OnMouseLeave());
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			act(menu_.OnMouseMove(unscale(e)));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			act(menu_.OnMouseDown(unscale(e)));
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			act(menu_.OnMouseUp(unscale(e)));
		}
		#endregion
	}
}
