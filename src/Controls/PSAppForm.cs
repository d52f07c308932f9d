/*
 * Hosts one active view at a time inside a panel that never paints, keeps the bordered window at a
 * 16:9 client aspect while its edges are dragged, and switches between a borderless maximized mode
 * and a sizable normal mode by routing every change through WM_SYSCOMMAND. An application-wide
 * message filter watches mouse activity to reveal on-screen navigation and window-control boxes,
 * and a one-second timer hides them again once the pointer has been idle for the configured hold
 * time. Keys, raw input and app commands go through a command parser into RaiseCommand, which
 * dispatches to an open dialog, the popup menu, or the focused control chain of the active view,
 * subject to per-command lock counts. A static instance and a static dialog slot let other code
 * read the client-width ratio and register the single dialog that intercepts commands. The parser
 * and message filter are only set up once the window handle is created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using daldenia.PSResourceLib.Properties;

namespace daldenia.PSResourceLib.Controls
{
	public class PSAppForm : Form, IMessageFilter, IMenuParent, IMenuWindowNotify
	{
		#region static members
		public static readonly Size PreferedMinimumFormSize = new Size(800, 479);
		#endregion

		#region private member
		private IContainer components;
		/// <summary>
		/// Target client aspect for OnSizing, which uses integer arithmetic with it, so derived
		/// sizes truncate.
		/// </summary>
		private readonly Size WindowRatio = new Size(16, 9);
		private System.Windows.Forms.Timer mouseHoldTimer_ = new System.Windows.Forms.Timer();
		/// <summary>
		/// Stays true until the first non-null view is set, when SetActiveView snaps the window
		/// bounds to the aspect once.
		/// </summary>
		private bool firstViewChange_ = true;

		/// <summary>
		/// Mode this class tracks itself; it is changed in wmSysCommand and OnHandleCreated rather
		/// than read back from WindowState.
		/// </summary>
		private PSWindowMode wndMode_ = PSWindowMode.Normal;
		/// <summary>
		/// Only SetWindowMode(Normal) writes this; restore handling checks it before reapplying the
		/// saved normal bounds.
		/// </summary>
		private PSWindowMode lastWndMode_ = PSWindowMode.Normal;
		/// <summary>
		/// Outer bounds used for normal mode, updated only while the window is normal and bordered,
		/// so maximized geometry never overwrites it.
		/// </summary>
		private Rectangle nrmWndRec_ = Rectangle.Empty;
		/// <summary>
		/// Read by ActiveFormRatio; for example, a client width of 960 yields a ratio of 0.5.
		/// </summary>
		private Size lastClientSize_ = default(Size);
		private bool canRevertToPlay_ = true;
		/// <summary>
		/// Guards wmSysCommand against re-entry; a system command that arrives while one is being
		/// handled goes straight to the default procedure.
		/// </summary>
		private bool windowModeChanging_;
		// Command
		private CommandParser cmdParser_;
		/// <summary>
		/// Tick count of the latest mouse activity, compared by the hold timer to decide when to
		/// hide the mouse controls.
		/// </summary>
		private int lastMouseHoldTime_;
		private bool showMouseCtrls_;
		/// <summary>
		/// Lock depth per command; a missing key or a count of zero means the command is enabled.
		/// </summary>
		private Dictionary<PSCommands, int> cmdLockCount_ = new Dictionary<PSCommands, int>();
		/// <summary>
		/// Screen point where movement last revealed the controls; moves smaller than 10 pixels
		/// from it are ignored.
		/// </summary>
		private Point lastCursorPos_;
		private PSView curView_;

		private ViewMoveBox viewMoveBox;
		private WindowControlBox windowControlBox;
		/// <summary>
		/// Zero means registration failed, and WndProc then skips the wake check.
		/// </summary>
		private int rcWakeMsg_;
		protected ViewParentPanel viewParentPanel;

		private PSMenuPanel psMenu_;
		/// <summary>
		/// True from ShowMenu until IMenuParent.MenuClosed; isMenuShown also requires the panel to
		/// be visible.
		/// </summary>
		private bool menuShowing_;
		/// <summary>
		/// Set through IMenuWindowNotify and consulted only while no own menu panel exists.
		/// </summary>
		private bool otherMenuShowing_;
		/// <summary>
		/// Focus is returned here when the menu closes, falling back to the view itself.
		/// </summary>
		private Control lastFocusCtrl_;
		#endregion

		#region private nested type
		/// <summary>
		/// Container for the active view that neither paints nor erases its background, so nothing
		/// is drawn beneath the child view; WM_ERASEBKGND is returned without the default handling
		/// for the same reason.
		/// </summary>
		protected class ViewParentPanel : Panel
		{
			internal ViewParentPanel()
			{
			}

			#region Overrides
			protected override void WndProc(ref Message m)
			{
				switch (m.Msg) {
				// The panel never paints; validating its area stops repeated WM_PAINT and leaves
				// drawing to the child views. Where nothing is validated (no user32) the default
				// procedure ends the paint.
				case WinAPI.WM_PAINT:
					WinAPI.RECT rc = WinAPI.RECT.FromRectangle(this.ClientRectangle);
					if (WinAPI.ValidateRect(this.Handle, ref rc)) return;
					break;
				case WinAPI.WM_ERASEBKGND:
					return;
				}
				base.WndProc(ref m);
			}

			protected override void OnPaintBackground(PaintEventArgs e)
			{
			}
			protected override void OnPaint(PaintEventArgs e)
			{
			}
			#endregion
		}
		#endregion

		#region Constructor
		public PSAppForm()
		{
			instance_ = this;

			// determine whether to put play view icon in commandbox
			if (!PSDebug.IsDesignMode) {
				// A nonzero or missing canRevertToPlay property leaves the flag true, and any
				// exception while reading the resource also keeps the default.
				try {
					ResControl ctlResource = PSResource.Instance.GetControl("MainForm");
					canRevertToPlay_ = (ctlResource.Props.GetInt("canRevertToPlay", 1) != 0);
				} catch { }
			}

			viewMoveBox = new ViewMoveBox(canRevertToPlay_);
			windowControlBox = new WindowControlBox();

			InitializeComponent();
			SuspendLayout();
			viewParentPanel = new ViewParentPanel();
			viewParentPanel.Dock = DockStyle.None;
			viewParentPanel.Visible = true;
			this.Controls.Add(viewParentPanel);

			// In the designer the panel is hidden with empty bounds, so the form background
			// painted by OnPaintBackground remains visible.
			if (PSDebug.IsDesignMode) {
				showMouseCtrls_ = true;
				viewParentPanel.Visible = false;
				viewParentPanel.Bounds = Rectangle.Empty;
			} else {
				// Both boxes start hidden and appear only through ShowMouseControls; TabStop is
				// off so keyboard focus stays in the view.
				windowControlBox.TabStop = false;
				windowControlBox.TabIndex = 0;
				windowControlBox.Visible = false;
				windowControlBox.WindowResizeEvent += new EventHandler<WindowResizeEventArgs>(windowControlBox_WindowResizeEvent);
				this.Controls.Add(windowControlBox);

				viewMoveBox.TabStop = false;
				viewMoveBox.TabIndex = 0;
				viewMoveBox.Visible = false;
				viewMoveBox.ViewMoveEvent += new EventHandler<ViewMoveEventArgs>(viewMoveBox_ViewMoveEvent);
				this.Controls.Add(viewMoveBox);

				viewParentPanel.Visible = true;

				mouseHoldTimer_.Tick += new EventHandler(mouseHoldTimer__Tick);
				// Hiding happens on the first tick after the hold time has passed, so it can lag
				// by up to one interval.
				mouseHoldTimer_.Interval = 1000;
			}
			ResumeLayout();

			// The form is maximized before its handle exists; OnHandleCreated then aligns wndMode_
			// and removes the border.
			WindowState = FormWindowState.Maximized;

			// RegisterWindowMessage returns the same id for the same string in every process, so
			// any process that registers this name, built from a fixed prefix and the lowercased
			// process name, can post the wake message here.
			string name = "velromex.PureSpace.RcWake." + Process.GetCurrentProcess().ProcessName.ToLower();
			rcWakeMsg_ = WinAPI.RegisterWindowMessage(name);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.None;
			this.BackColor = Color.Black;
			this.ClientSize = new Size(523, 431);
			this.ForeColor = Color.Black;
			this.KeyPreview = true;
			this.Name = "PSAppForm";
			this.Text = "PSAppForm";
			this.ResumeLayout(false);
		}
		#endregion

		#region Form Overrides
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			ImeControl.ShowImeWindow(this.Handle, false);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only user-initiated closes are cancelled while Close is locked; closes for any other
			// reason proceed.
			if (e.CloseReason == CloseReason.UserClosing &&
				!isCommandEnabled(PSCommands.Close)) {
				e.Cancel = true;
				return;
			}
			base.OnFormClosing(e);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			// Normal bounds start as the current bounds with the height derived from the width by
			// the aspect rule, computed before the base handler runs.
			nrmWndRec_ = OnSizing(WindowEdge.BottomRight, this.Bounds);
			base.OnHandleCreated(e);

			if (!PSDebug.IsDesignMode) {
				// The parser forwards every command it recognises to RaiseCommand; cmdParser_
				// stays null until this point, so the key and input paths rely on the handle
				// having been created.
				cmdParser_ = new CommandParser(true, this, 
					new PSCommandHandler(
						(PSCommands cmd) => {
							return RaiseCommand(cmd);
						}));
				// The filter sees the thread's messages before dispatch and is removed again in
				// OnHandleDestroyed.
				Application.AddMessageFilter(this);

				// I don't know why, but Form.WindowState won't be set well if it is Maximized.
				// The following lines fix it.
				if (WindowState == FormWindowState.Maximized) {
					wndMode_ = PSWindowMode.Maximized;
					FormBorderStyle = FormBorderStyle.None;
				}
			}
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			Application.RemoveMessageFilter(this);
			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// The getter reports the saved normal bounds plus a maximized flag; the setter applies any
		/// non-empty bounds snapped to the aspect, then switches the mode.
		/// </summary>
		protected daldenia.PureSpace.Cooperator.WindowBoundsData WindowBoundsData
		{
			get {
				daldenia.PureSpace.Cooperator.WindowBoundsData wb = new daldenia.PureSpace.Cooperator.WindowBoundsData();
				wb.Maximized = (wndMode_ == PSWindowMode.Maximized);
				wb.Bounds = nrmWndRec_;
				return wb;
			}
			set {
				if (value.Bounds.Size != Size.Empty) {
					nrmWndRec_ = value.Bounds;
					this.Bounds = OnSizing(WindowEdge.BottomRight, nrmWndRec_);
				}
				if (value.Maximized) {
					SetWindowMode(PSWindowMode.Maximized);
				} else if (WindowState == FormWindowState.Maximized) {
					SetWindowMode(PSWindowMode.Restore);
				}
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys key)
		{
		    const int WM_KEYDOWN = 0x0100;
		    if (msg.Msg == WM_KEYDOWN) {
				PSDebug.Log("PSAppForm::ProcessCmdKey    " + msg.Msg.ToString() + "  " + key.ToString());
				// A key the parser claims is consumed here and never reaches OnKeyDown.
				if (cmdParser_.ProcessKeyDown(key)) {
					return true;
				}
	    	}
    		return base.ProcessCmdKey(ref msg, key);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			PSDebug.Log("MainForm::onKeyDown    " + e.KeyCode.ToString());
			// F11 toggles between the borderless maximized mode and restore.
			if (e.KeyCode == Keys.F11) {
				if (WindowMode == PSWindowMode.Maximized) {
					SetWindowMode(PSWindowMode.Restore);
				} else {
					SetWindowMode(PSWindowMode.Maximized);
				}
			} else {
				base.OnKeyDown(e);
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			// Sizes with an outer width of 300 or less are not recorded, so the ratio keeps the
			// last larger size.
			if (Size.Width > 300) {
				lastClientSize_ = this.ClientSize;
			}
			HideMouseControls();
			// An open menu is kept at the right edge and centred vertically.
			if (psMenu_ != null && psMenu_.Visible) {
				Point loc = new Point();
				loc.X = this.ClientRectangle.Width - psMenu_.Width;
				loc.Y = (this.ClientRectangle.Height - psMenu_.Height) / 2;
				psMenu_.Location = loc;
			}

			// The panel tracks the client area except while minimized.
			if (viewParentPanel != null && WindowState != FormWindowState.Minimized) {
				viewParentPanel.Bounds = this.ClientRectangle;
			}
		}
		protected override void OnLocationChanged(EventArgs e)
		{
			base.OnLocationChanged(e);
			// Only moves of a bordered normal window update the saved normal location.
			if (WindowState == FormWindowState.Normal && FormBorderStyle != FormBorderStyle.None) {
				nrmWndRec_.Location = this.Bounds.Location;
			}
		}
		protected override void OnResize(EventArgs e)
		{
			CloseMenu();
			updateMouseCtrlLocation();
			base.OnResize(e);
		}

		private void updateMouseCtrlLocation()
		{
			if (!PSDebug.IsDesignMode) {
				viewMoveBox.Location = new Point(0, 0);
				viewMoveBox.Visible = showMouseCtrls_;

				// The window control box sits top-right and is shown only in maximized mode, the
				// only mode without a border.
				windowControlBox.Location = new Point(this.Width - windowControlBox.Width, 0);
				bool show = showMouseCtrls_  &&  (WindowMode == PSWindowMode.Maximized);
				if (show != windowControlBox.Visible) {
					if (show) {
						windowControlBox.Show();
						windowControlBox.BringToFront();
					} else {
						windowControlBox.Hide();
					}
				}
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (PSDebug.IsDesignMode) {
				e.Graphics.FillRectangle(new SolidBrush(this.BackColor), this.ClientRectangle);
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
		}

		protected override void WndProc(ref Message m)
		{
			const int WM_NCACTIVATE = 0x0086;
			const int WM_NCMBUTTONDBLCLK = 0x00A9;
			const int WM_INPUT = 0x00FF;

			if (!PSDebug.IsDesignMode) {
				// Checked before the switch because a registered message id is not a compile-time
				// constant.
				if (rcWakeMsg_ != 0 && m.Msg == rcWakeMsg_) {
					wakeMessageReceived();
					return;
				}
				switch (m.Msg) {
				case WM_INPUT:
					// The low byte of wParam holds the raw input code passed to the parser along
					// with the input handle in lParam.
					int wp = m.WParam.ToInt32() & 0xff;
					cmdParser_.ProcessInput(wp, m.LParam);
					return;
				case WinAPI.WM_SYSCOMMAND:
					if (wmSysCommand(ref m)) {
						return;		// don't send to default window proc
					}
					break;
				case WinAPI.WM_SIZING:
					// The RECT is rewritten in place and the default procedure still runs
					// afterwards.
					wmSizing(m.WParam.ToInt32(), m.LParam);
					break;
				case WinAPI.WM_WINDOWPOSCHANGING:
					// wmWindowPosChanging returns false, so the default procedure still runs with
					// the adjusted WINDOWPOS.
					if (wmWindowPosChanging(m.LParam)) {
						m.Result = IntPtr.Zero;
						return;
					}
					break;
				case WinAPI.WM_KEYDOWN:
					PSDebug.Log("KeyDown");
					break;
				case WM_NCACTIVATE:
					// wParam zero asks to draw the caption as inactive; answering 1 without the
					// default procedure keeps it from being redrawn that way while the popup menu
					// is open.
					if (m.WParam.ToInt32() == 0 && isMenuShown) {
						m.Result = (IntPtr)1;
						return;
					}
					break;
				case WM_NCMBUTTONDBLCLK:
					// A middle double-click on the frame sizes the client area to 960x540, which
					// is 16:9, kept inside the working area.
					SetBoundsFromClientRectangle(new Rectangle(0, 0, 960, 540));
					break;
				case WinAPI.WM_APPCOMMAND:
					if (Form.ActiveForm == this) {
						// The command sits in the high word of lParam below the device bits; for
						// example, lParam 0x00080000 gives command 8.
						int cmd = ((int)m.LParam >> 16 & 0xFFF);
						cmdParser_.ProcessAppCommand(cmd);
						return;
					}
					// not for this window.
					break;
				case WinAPI.WM_PAINT:
					// Painting is skipped: the area is validated without drawing so WM_PAINT does
					// not repeat and the views draw themselves. Where nothing is validated (no
					// user32) the default procedure ends the paint.
					WinAPI.RECT rc = WinAPI.RECT.FromRectangle(this.ClientRectangle);
					if (WinAPI.ValidateRect(this.Handle, ref rc)) return;
					break;
				case WinAPI.WM_ERASEBKGND:
					return;
				case WinAPI.WM_POWERBROADCAST:
					// Power events are reported to the virtual hook, and the default procedure
					// still runs.
					wmPowerBroadcast(m.WParam, m.LParam);
					break;
				}
			}
			base.WndProc(ref m);
		}

		private void wakeMessageReceived()
		{
			// The wake message is ignored while the form is hidden or minimized.
			if (this.Visible && (WindowState != FormWindowState.Minimized)) {
				RaiseCommand(PSCommands.BackToMenu);
				ForceActivate();
			}
		}

		/// <summary>
		/// Restores a minimized window, then, when another thread owns the foreground window,
		/// attaches input queues and sets the foreground lock timeout to zero around
		/// SetForegroundWindow, putting the saved timeout back afterwards; it returns false only if
		/// the attach fails.
		/// </summary>
		protected bool ForceActivate()
		{
			IntPtr hWnd = this.Handle;
			if (this.WindowState == FormWindowState.Minimized) {
				SetWindowMode(PSWindowMode.Restore);
			}

			int ownerThreadId = WinAPI.GetWindowThreadProcessId(hWnd, IntPtr.Zero);
			int currentThreadId = WinAPI.GetWindowThreadProcessId(WinAPI.GetForegroundWindow(), IntPtr.Zero);
			// The foreground window belongs to this window's thread, so no activation steps are
			// taken.
			if (currentThreadId == ownerThreadId) {
				return true;
			}
			if (WinAPI.AttachThreadInput(ownerThreadId, currentThreadId, true)) {
				WinAPI.SetActiveWindow(hWnd);
				uint pv = 0;
				WinAPI.SystemParametersInfo(WinAPI.SPI_GETFOREGROUNDLOCKTIMEOUT, 0, ref pv, WinAPI.SPIF.None);
				WinAPI.SystemParametersInfo(WinAPI.SPI_SETFOREGROUNDLOCKTIMEOUT, 0, 0, WinAPI.SPIF.SPIF_SENDCHANGE | WinAPI.SPIF.SPIF_UPDATEINIFILE);
				WinAPI.SetActiveWindow(hWnd);
				WinAPI.SetForegroundWindow(hWnd);
				WinAPI.SystemParametersInfo(WinAPI.SPI_SETFOREGROUNDLOCKTIMEOUT, 0, pv, WinAPI.SPIF.SPIF_SENDCHANGE | WinAPI.SPIF.SPIF_UPDATEINIFILE);
				WinAPI.AttachThreadInput(ownerThreadId, currentThreadId, false);
				return true;
			}
			return false;
		}
		private bool wmSysCommand(ref Message m)
		{
			bool ret = false;
			// The low four bits of a system command are used by the system, so they are masked off
			// before comparison.
			int cmd = m.WParam.ToInt32() & 0xfff0;
			if (!windowModeChanging_) {
				try {
					windowModeChanging_ = true;
					switch (cmd) {
					// The border is removed before the default procedure maximizes, so the
					// maximized window has no frame; ret stays false so WndProc still calls the
					// base.
					case WinAPI.SC_MAXIMIZE:
						wndMode_ = PSWindowMode.Maximized;
						FormBorderStyle = FormBorderStyle.None;
						updateWindowMinimumSize();
						OnWindowModeChanged();
						break;

					// From minimized, the saved normal bounds are reapplied unless the mode is
					// maximized; from maximized, the border returns and the bounds and mode revert
					// to normal.
					case WinAPI.SC_RESTORE:
						if (WindowState == FormWindowState.Minimized) {
							if (wndMode_ != PSWindowMode.Maximized &&
								(lastWndMode_ == PSWindowMode.None || lastWndMode_ == PSWindowMode.Normal)) {
								// Restore normal mode from minimize, that's acceptable to set bounds directly
								this.Bounds = nrmWndRec_;
							}
						} else if (wndMode_ == PSWindowMode.Maximized) {
							// Fixed normal size from maximized mode
							FormBorderStyle = FormBorderStyle.Sizable;
							ShowIcon = false;
							ShowIcon = true;
							if (lastWndMode_ == PSWindowMode.None || lastWndMode_ == PSWindowMode.Normal) {
								this.Bounds = nrmWndRec_;
								wndMode_ = PSWindowMode.Normal;
							}
						}
						updateWindowMinimumSize();
						OnWindowModeChanged();
						// The default restore runs inside the guard, and the close-button state is
						// then reapplied from the lock count.
						base.WndProc(ref m);
						enableCloseButton(isCommandEnabled(PSCommands.Close));
						// Returning true stops WndProc from passing the same message to the base a
						// second time.
						ret = true;
						break;
					}
				} finally {
					// The guard is cleared even when a handler throws.
					windowModeChanging_ = false;
				}
			}
			return ret;
		}
		protected virtual void OnWindowModeChanged()
		{
		}

		private void wmSizing(int flags, IntPtr recPtr)
		{
			WinAPI.RECT rc = (WinAPI.RECT)Marshal.PtrToStructure(recPtr, typeof(WinAPI.RECT));
			// The edge code in wParam is cast directly to WindowEdge before the proposed rectangle
			// is reshaped.
			Rectangle rec = OnSizing((WindowEdge)flags, new Rectangle(rc.Left, rc.Top, rc.Right - rc.Left, rc.Bottom - rc.Top));
			if (WindowState == FormWindowState.Normal && FormBorderStyle != FormBorderStyle.None) {
				nrmWndRec_ = rec;
			}
			rc.Left = rec.Left; rc.Top = rec.Top; rc.Right = rec.Right; rc.Bottom = rec.Bottom;
			Marshal.StructureToPtr(rc, recPtr, false);
		}
		private bool wmWindowPosChanging(IntPtr p)
		{
			WinAPI.WINDOWPOS wp = (WinAPI.WINDOWPOS)Marshal.PtrToStructure(p, typeof(WinAPI.WINDOWPOS));
			Rectangle rec = new Rectangle(wp.X, wp.Y, wp.Width, wp.Height);
			// Every position change goes through the Bottom rule, keeping the height and deriving
			// the width, so programmatic bounds also keep the aspect.
			rec = OnSizing(WindowEdge.Bottom, rec);
			wp.X = rec.X; wp.Y = rec.Y; wp.Width = rec.Width; wp.Height = rec.Height;
			Marshal.StructureToPtr(wp, p, false);
			return false;
		}

		/// <summary>
		/// For example, with frame padding of 16 horizontal and 39 vertical, a side drag to width
		/// 976 gives height (976-16)*9/16+39 = 579, and a top drag to height 579 gives width
		/// 16+540*16/9 = 976; top-corner drags move Y so the bottom stays fixed.
		/// </summary>
		protected virtual Rectangle OnSizing(WindowEdge flags, Rectangle rec)
		{
			Size sc = Screen.PrimaryScreen.Bounds.Size;
			// A rectangle the size of the primary screen is moved to the origin and returned
			// unchanged.
			if (rec.Width == sc.Width && rec.Height == sc.Height) {
				rec.X = 0;
				rec.Y = 0;
				return rec;
			}
			// Borderless windows, meaning maximized mode, are not reshaped.
			if (FormBorderStyle == FormBorderStyle.None) {
				return rec;
			}
			Padding pad = WinAPI.GetWindowFrameSize(this);
			switch (flags) {
			case WindowEdge.Left:
			case WindowEdge.TopLeft:
			case WindowEdge.BottomLeft:
			case WindowEdge.Right:
			case WindowEdge.TopRight:
			case WindowEdge.BottomRight: {
				int height = (rec.Width - pad.Horizontal) * WindowRatio.Height / WindowRatio.Width;
				if (flags == WindowEdge.TopLeft || flags == WindowEdge.TopRight) {
					rec.Y = rec.Bottom - height - pad.Vertical;
				}
				rec.Height = height + pad.Vertical;
				break;
			}
			case WindowEdge.Top:
			case WindowEdge.Bottom: {
				rec.Width = pad.Horizontal + (rec.Height - pad.Vertical) * WindowRatio.Width / WindowRatio.Height;
				break;
			}
			}
			return rec;
		}
		private void wmPowerBroadcast(IntPtr wp, IntPtr lp)
		{
			int subMsg = wp.ToInt32();
			// Sub-messages other than these three are ignored.
			switch (subMsg) {
			case WinAPI.PBT_APMRESUMEAUTOMATIC:
				OnPowerStateChanged(SystemPowerState.ResumeAuto);
				break;
			case WinAPI.PBT_APMRESUMESUSPEND:
				OnPowerStateChanged(SystemPowerState.ResumeUser);
				break;
			case WinAPI.PBT_APMSUSPEND:
				OnPowerStateChanged(SystemPowerState.Suspend);
				break;
			}
		}
		protected virtual void OnPowerStateChanged(SystemPowerState state)
		{
			PSDebug.Log("PSAppForm.OnPowerStateChanged  " + state.ToString());
		}
		#endregion

		#region message filter
		#region IMessageFilter Members
		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			// A button press outside an open menu closes it, and returning true swallows the press
			// so it never reaches the controls underneath.
			if (isMenuShown && psMenu_ != null && !psMenu_.PointInMenu(Cursor.Position)) {
				switch (m.Msg) {
				case WinAPI.WM_LBUTTONDOWN:
				case WinAPI.WM_RBUTTONDOWN:
				case WinAPI.WM_MBUTTONDOWN:
				case WinAPI.WM_XBUTTONDOWN:
					CloseMenu();
					return true;
				}
			}

			switch (m.Msg) {
			case WinAPI.WM_MOUSEMOVE: {
				if (isMenuShown) {
					// While a menu is open, activity only refreshes the timestamp.
					lastMouseHoldTime_ = Environment.TickCount;
				} else {
					Point cur = Cursor.Position;
					// For example, moving from (100,100) to (105,108) is ignored, while moving to
					// (110,100) reveals the controls.
					if (Math.Abs(cur.X - lastCursorPos_.X) >= 10 || Math.Abs(cur.Y - lastCursorPos_.Y) >= 10) {
						lastCursorPos_ = Cursor.Position;
						if (!isMenuShown) {
							ShowMouseControls();
						}
					}
				}
				break;
			}
			case WinAPI.WM_LBUTTONDOWN:
			case WinAPI.WM_RBUTTONDOWN:
			case WinAPI.WM_MBUTTONDOWN:
			case WinAPI.WM_MOUSEWHEEL:
			case WinAPI.WM_XBUTTONDOWN:
				if (isMenuShown) {
					lastMouseHoldTime_ = Environment.TickCount;
				} else {
					ShowMouseControls();
				}
				break;

			case WinAPI.WM_RBUTTONUP: {
				if (!isMenuShown) {
					// Releasing the right button outside a menu raises RightClicked.
					RaiseCommand(PSCommands.RightClicked);
				}
				break;
			}
			}

			return false;	// returns false always. because we only check it.
		}
		#endregion

		/// <summary>
		/// When the controls are already shown this only refreshes the timestamp; otherwise it
		/// shows the boxes, raises OnMouseEventRaised(true) and starts the timer.
		/// </summary>
		protected void ShowMouseControls()
		{
			if (showMouseCtrls_) {
				lock (mouseHoldTimer_) {
					lastMouseHoldTime_ = Environment.TickCount;
				}
			} else {
				lock (mouseHoldTimer_) {
					lastMouseHoldTime_ = Environment.TickCount;
					showMouseCtrls_ = true;
					if (!viewMoveBox.Visible) {
						viewMoveBox.Show();
						viewMoveBox.BringToFront();
					}
					if (wndMode_ == PSWindowMode.Maximized && !windowControlBox.Visible) {
						windowControlBox.Show();
						windowControlBox.BringToFront();
					}
					if (OnMouseEventRaised != null) {
						OnMouseEventRaised(true);
					}
					if (!mouseHoldTimer_.Enabled) {
						mouseHoldTimer_.Start();
					}
				}
			}
		}
		/// <summary>
		/// Does nothing when the controls are already hidden, so OnMouseEventRaised(false) fires
		/// once per hide, and stopping the timer prevents ticks while they are hidden.
		/// </summary>
		protected void HideMouseControls()
		{
			if (showMouseCtrls_) {
				lock (mouseHoldTimer_) {
					mouseHoldTimer_.Stop();
					showMouseCtrls_ = false;
					viewMoveBox.Hide();
					windowControlBox.Hide();
					if (OnMouseEventRaised != null) {
						OnMouseEventRaised(false);
					}
				}
			}
		}
		protected bool IsMouseControlShown
		{
			get {
				return showMouseCtrls_;
			}
		}

		private void mouseHoldTimer__Tick(object sender, EventArgs e)
		{
			int time = Environment.TickCount - lastMouseHoldTime_;
			if (time >= PSResource.Instance.GlobalProp.MouseHoldDetectTime) {
				HideMouseControls();
			}
		}

		/// <summary>
		/// The only commands that can be locked; IsCommandEnabled reports true for all others.
		/// </summary>
		readonly PSCommands[] controlLockCommands_ = new PSCommands[]
		{
			PSCommands.LeftClicked,
			PSCommands.Back,
			PSCommands.BackToMenu,
			PSCommands.Close,
			PSCommands.BackToPlayView,
		};

		public bool IsCommandEnabled(PSCommands cmd)
		{
			foreach (PSCommands c in controlLockCommands_) {
				if (c == cmd) {
					return isCommandEnabled(cmd);
				}
			}
			return true;
		}
		/// <summary>
		/// Passing false adds one lock and passing true removes one, so calls must pair; each
		/// button follows whether the count has reached zero, and any command not listed here
		/// throws.
		/// </summary>
		public void SetCommandEnable(PSCommands cmd, bool bl)
		{
			switch (cmd) {
			case PSCommands.Back:
				viewMoveBox.SetButtonEnable(ViewMoveCommands.Back,
					addCommandLockCount(cmd, bl));
				break;
			case PSCommands.BackToMenu:
				viewMoveBox.SetButtonEnable(ViewMoveCommands.GotoMenu,
					addCommandLockCount(cmd, bl));
				break;
			case PSCommands.BackToPlayView:
				viewMoveBox.SetButtonEnable(ViewMoveCommands.BackToPlayView,
					addCommandLockCount(cmd, bl));
				break;
			case PSCommands.Close:
				enableCloseButton(addCommandLockCount(cmd, bl));
				break;
			case PSCommands.LeftClicked:
				addCommandLockCount(cmd, bl);
				break;
			default:
				throw new ArgumentException("invalid command  : " + cmd.ToString());
			}
		}
		private bool isCommandEnabled(PSCommands cmd)
		{
			return !cmdLockCount_.ContainsKey(cmd) || cmdLockCount_[cmd] == 0;
		}
		/// <summary>
		/// For example, two disables give count 2 with the change hook fired only on the first, the
		/// first enable leaves 1 and returns false, the second reaches 0, fires the hook and
		/// returns true, and a third throws.
		/// </summary>
		private bool addCommandLockCount(PSCommands cmd, bool enable)
		{
			if (cmdLockCount_.ContainsKey(cmd)) {
				if (enable && cmdLockCount_[cmd] == 0) {
					throw new InvalidOperationException("SetCommandEnable " + cmd.ToString() + " lock count is zero");
				}
				cmdLockCount_[cmd] += (enable ? -1 : 1);
			} else {
				if (enable) {
					throw new InvalidOperationException("SetCommandEnable " + cmd.ToString() + " lock count is zero");
				}
				cmdLockCount_.Add(cmd, 1);
			}
			if (enable && cmdLockCount_[cmd] == 0 ||
				!enable && cmdLockCount_[cmd] == 1) {
				OnCommandEnableChanged(cmd);
			}
			return cmdLockCount_[cmd] == 0;
		}
		protected virtual void OnCommandEnableChanged(PSCommands cmd)
		{
		}

		private void enableCloseButton(bool ena)
		{
			// The system menu's Close item and the control box's Close button follow the same
			// state.
			IntPtr menu = WinAPI.GetSystemMenu(new HandleRef(this, this.Handle), false);
			WinAPI.EnableMenuItem(menu, WinAPI.SC_CLOSE, ena);
			windowControlBox.SetButtonEnable(WindowResizeCommands.Close, ena);
		}

		/// <summary>
		/// Each button first offers LeftClicked, and the specific command is raised only if that
		/// goes unconsumed, so a receiver handling LeftClicked can block navigation.
		/// </summary>
		private void viewMoveBox_ViewMoveEvent(object sender, ViewMoveEventArgs args)
		{
			switch (args.Command) {
			case ViewMoveCommands.Back:
				if (!RaiseCommand(PSCommands.LeftClicked)) {
					RaiseCommand(PSCommands.Back);
				}
				break;
			case ViewMoveCommands.GotoMenu:
				if (!RaiseCommand(PSCommands.LeftClicked)) {
					RaiseCommand(PSCommands.BackToMenu);
				}
				break;
			case ViewMoveCommands.BackToPlayView:
				if (!RaiseCommand(PSCommands.LeftClicked)) {
					RaiseCommand(PSCommands.BackToPlayView);
				}
				break;
			}
		}
		private void windowControlBox_WindowResizeEvent(object sender, WindowResizeEventArgs args)
		{
			switch (args.Command) {
			case WindowResizeCommands.Minimize:
				SetWindowMode(PSWindowMode.Minimize);
				break;
			case WindowResizeCommands.Restore:
				// Restore toggles, maximizing a normal window and restoring any other.
				if (WindowState == FormWindowState.Normal) {
					SetWindowMode(PSWindowMode.Maximized);
				} else {
					SetWindowMode(PSWindowMode.Restore);
				}
				break;
			case WindowResizeCommands.Close:
				Close();
				break;
			}
		}

		public PSWindowMode WindowMode
		{
			get {
				return wndMode_;
			}
		}
		/// <summary>
		/// Does nothing when the mode already matches; the other modes send WM_SYSCOMMAND
		/// synchronously so wmSysCommand updates state, while Normal also records lastWndMode_ and
		/// applies the saved bounds directly.
		/// </summary>
		public void SetWindowMode(PSWindowMode wm)
		{
			if (wndMode_ != wm) {
				HandleRef hr = new HandleRef(this, this.Handle);
				switch (wm) {
				case PSWindowMode.Maximized:
					WinAPI.SendMessage(hr, WinAPI.WM_SYSCOMMAND, (IntPtr)WinAPI.SC_MAXIMIZE, IntPtr.Zero); break;
				case PSWindowMode.Normal:
					if (WindowState == FormWindowState.Maximized) {
						WinAPI.SendMessage(hr, WinAPI.WM_SYSCOMMAND, (IntPtr)WinAPI.SC_RESTORE, IntPtr.Zero);
					}
					lastWndMode_ = PSWindowMode.Normal;
					this.Bounds = nrmWndRec_;
					break;

				case PSWindowMode.Restore: WinAPI.SendMessage(hr, WinAPI.WM_SYSCOMMAND, (IntPtr)WinAPI.SC_RESTORE, IntPtr.Zero); break;
				case PSWindowMode.Minimize: WinAPI.SendMessage(hr, WinAPI.WM_SYSCOMMAND, (IntPtr)WinAPI.SC_MINIMIZE, IntPtr.Zero); break;
				}
			}
		}

		/// <summary>
		/// Converts a client rectangle to outer bounds, keeps the current location and shifts it
		/// inside the primary working area, right and bottom first, so a window larger than the
		/// area ends up aligned to its top-left; for example, a right edge at 2000 in a 1920-wide
		/// area shifts left by 80.
		/// </summary>
		public void SetBoundsFromClientRectangle(Rectangle rec)
		{
			rec = WinAPI.AdjustWindowRect(this, rec);
			rec.Location = this.Location;
			Rectangle rect = Screen.PrimaryScreen.WorkingArea;
			if (rec.Right > rect.Right) {
				rec.Offset(rect.Right - rec.Right, 0);
			}
			if (rec.Bottom > rect.Bottom) {
				rec.Offset(0, rect.Bottom - rec.Bottom);
			}
			if (rec.Left < rect.Left) {
				rec.Offset(rect.Left - rec.Left, 0);
			}
			if (rec.Top < rect.Top) {
				rec.Offset(0, rect.Top - rec.Top);
			}
			this.Bounds = rec;
		}
		internal Size LastClientSize
		{
			get {
				return lastClientSize_;
			}
		}

		// -------------
		// Command Handling
		// -------------
		public bool RaiseCommand(PSCommands cmd)
		{
			return RaiseCommand(new PSCommandEventArgs() { Command = cmd });
		}
		public bool RaiseCommand(PSCommandEventArgs cmd)
		{
			return ProcessPSCommand(cmd);
		}
		/// <summary>
		/// A locked command counts as consumed without any action; otherwise a visible dialog, then
		/// an open menu, then the active view's focus chain gets the command, and with none of
		/// these it is unconsumed.
		/// </summary>
		protected virtual bool ProcessPSCommand(PSCommandEventArgs args)
		{
			PSDebug.Log("PSAppForm.ProcessPSCommand  {0}", args.Command.ToString());
			if (!IsCommandEnabled(args.Command)) {
				return true;
			}
			if (activeDialog_ != null && !activeDialog_.IsDisposed && activeDialog_.Visible) {
				if (activeDialog_ is PSDialog) {
					// A PSDialog receives the command, a MessageDialog leaves it unconsumed, and
					// any other dialog swallows it.
					return ((PSDialog)activeDialog_).ProcessPSCommand(args);
				} else if (activeDialog_ is MessageDialog) {
					return false;
				} else {
					return true;
				}
			} else if (isMenuShown) {
				if (psMenu_ != null) {
					return psMenu_.ProcessCommand(args.Command);
				}
				return true;
			} else if (curView_ != null) {
				Control ctlcur = curView_.ActiveControl;
				Control ctlActive;
				// Descends through nested containers to the deepest focused control.
				while (ctlcur is IContainerControl) {
					ctlActive = ((IContainerControl)ctlcur).ActiveControl;
					if (ctlActive == null) {
						break;
					}
					ctlcur = ctlActive;
				}
				// Walks back up toward the view, letting each visible, enabled receiver answer;
				// Consumed and Unconsumed end the walk, and any other result continues to the
				// parent.
				while (ctlcur != null && ctlcur != curView_) {
					if (ctlcur is IPSCommandReceiver && ctlcur.Visible && ctlcur.Enabled) {
						PSCommandResult ret = ((IPSCommandReceiver)ctlcur).OnPSCommand(args);
						if (ret == PSCommandResult.Consumed) {
							return true;
						} else if (ret == PSCommandResult.Unconsumed) {
							return false;
						}
					}
					ctlcur = ctlcur.Parent;
				}
				// The view itself and then this form's OnPSCommand get the command last.
				if (curView_.OnPSCommand(args)) {
					return true;
				}
				return OnPSCommand(args);
			}
			return false;
		}
		protected virtual bool OnPSCommand(PSCommandEventArgs e)
		{
			return OnPSCommand(e.Command);
		}

		protected virtual bool OnPSCommand(PSCommands cmd)
		{
			return false;
		}
		#endregion

		public event MouseEventRaisedHandler OnMouseEventRaised;

		/// <summary>
		/// Converts a client rectangle to a window rectangle using the window's current style and
		/// extended style, without a menu bar.
		/// </summary>
		protected Rectangle AdjustWindowRect(Rectangle rec)
		{
			HandleRef hr = new HandleRef(this, this.Handle);
			WinAPI.RECT rc;
			rc = new WinAPI.RECT();
			rc.Left = rec.Left;
			rc.Top = rec.Top;
			rc.Right = rec.Right;
			rc.Bottom = rec.Bottom;
			int style = WinAPI.GetWindowLong(hr, WinAPI.GWL_STYLE);
			int styleEx = WinAPI.GetWindowLong(hr, WinAPI.GWL_EXSTYLE);
			WinAPI.AdjustWindowRectEx(ref rc, style, false, styleEx);
			return rc.ToRectangle();
		}

		/// <summary>
		/// LeftClicked is offered first; only if it goes unconsumed are the bounds sent to the
		/// client's Revert, with the saved normal bounds used when maximized, and true returned.
		/// Any exception is logged and gives false.
		/// </summary>
		protected bool RevertToMainMenu()
		{
			try {
				if (!RaiseCommand(PSCommands.LeftClicked)) {
					using (daldenia.PureSpace.Cooperator.MenuCooperatorClient ac = new daldenia.PureSpace.Cooperator.MenuCooperatorClient()) {
						daldenia.PureSpace.Cooperator.WindowBoundsData wb;
						wb = new daldenia.PureSpace.Cooperator.WindowBoundsData();
						wb.Maximized = (WindowState == FormWindowState.Maximized);
						wb.Bounds = (WindowState == FormWindowState.Maximized ?
							nrmWndRec_ : this.Bounds);
						ac.Revert(wb);
					}
					return true;
				}
			} catch (Exception ex) {
				PSDebug.LogException(ex);
			}
			return false;
		}

		protected void SetActiveView(PSView view)
		{
			SetActiveView(view, false);
		}
		/// <summary>
		/// Does nothing for the current view and throws if a dialog is open unless autoCloseDialog
		/// is set; the new view is added hidden, then created, shown, activated and focused, and
		/// the old view is deactivated and removed only after that succeeds.
		/// </summary>
		protected void SetActiveView(PSView view, bool autoCloseDialog)
		{
			if (view == curView_) {
				return;
			}
			if (activeDialog_ != null) {
				if (!autoCloseDialog) {
					throw new InvalidOperationException(Resources.Msg_DialogOpen);
				}
				activeDialog_.Close();
			}

			CloseMenu();

			PSView lastView = curView_;
			if (lastView != null) {
				lastView.Visible = false;
			}
			try {
				viewParentPanel.SuspendLayout();
				if (view != null) {
					if (firstViewChange_) {
						firstViewChange_ = false;
						if (wndMode_ != PSWindowMode.Maximized) {
							this.Bounds = OnSizing(WindowEdge.BottomRight, this.Bounds);
						}
					}

					bool show = showMouseCtrls_;
					// The controls are hidden during the switch and shown again afterwards only if
					// they were visible before.
					HideMouseControls();

					curView_ = view;
					curView_.Visible = false;
					curView_.Bounds = viewParentPanel.ClientRectangle;
					curView_.Dock = DockStyle.Fill;
					viewParentPanel.Controls.Add(view);

					updateWindowMinimumSize();
					try {
						PSDebug.Log("view changing to {0}", curView_.GetType().Name);
						ActiveViewChanged();
						if (!curView_.Created) {
							curView_.CreateControl();
						}
						curView_.Visible = true;
						curView_.OnViewActivated();
						PSDebug.Log("view changed");
						if (curView_.ActiveControl == null) {
							curView_.Focus();
						}
						curView_.Refresh();
					} catch (Exception ex) {
						PSDebug.LogException(ex);
						// On failure the previous view is put back and reactivated before the
						// exception is rethrown; with no previous view, curView_ is simply
						// cleared.
						if (lastView == null) {
							curView_ = null;
						} else {
							view.Visible = false;
							viewParentPanel.Controls.Remove(view);
							viewParentPanel.Controls.Add(lastView);
							curView_ = lastView;
							curView_.OnViewDeactivated();
							curView_.OnViewActivated();
							curView_.Visible = true;
							curView_.Focus();
							curView_.Refresh();
						}
						throw;
					}
					if (show) {
						showMouseCtrls_ = false;
						ShowMouseControls();
					}
				} else {
					curView_ = null;
					ActiveViewChanged();
				}
				if (lastView != null) {
					lastView.Visible = false;
					PSDebug.Log("view deactivate {0}", lastView.GetType().Name);
					lastView.OnViewDeactivated();

					viewParentPanel.Controls.Remove(lastView);
					lastView = null;
				}
			} finally {
				viewParentPanel.ResumeLayout();
				// The panel is hidden whenever no view is active.
				viewParentPanel.Visible = (curView_ != null);
			}
		}
		/// <summary>
		/// The view's minimum size is a client size, so it is converted to outer size before
		/// becoming the form's minimum.
		/// </summary>
		private void updateWindowMinimumSize()
		{
			if (curView_ != null) {
				Size sz = curView_.MinimumSize;
				Rectangle rec = AdjustWindowRect(new Rectangle(0, 0, sz.Width, sz.Height));
				this.MinimumSize = rec.Size;
			}
		}
		protected virtual void ActiveViewChanged()
		{
		}
		protected PSView ActiveView
		{
			get {
				return curView_;
			}
		}

		#region IMenuWindowNotify メンバ
		void IMenuWindowNotify.MenuOpening()
		{
			otherMenuShowing_ = true;
		}

		void IMenuWindowNotify.MenuClosed()
		{
			otherMenuShowing_ = false;
		}

		#endregion

		/// <summary>
		/// Reports the own menu panel when one exists, otherwise whatever IMenuWindowNotify last
		/// signalled.
		/// </summary>
		private bool isMenuShown
		{
			get {
				if (psMenu_ != null) {
					return menuShowing_ && psMenu_.Visible;
				} else {
					return otherMenuShowing_;
				}
			}
		}

		public void ShowMenu(PSMenuItem[] mi)
		{
			// The scale never drops below 0.25; for example, a 320-pixel client gives 0.167, which
			// is raised to 0.25.
			float ratio = Math.Max(0.25f, ActiveFormRatio);
			psMenu_ = new PSMenuPanel(this, true, ratio);
			psMenu_.AttachMenuItems(mi);
			// A menu taller than the client area is neither added nor shown.
			if (psMenu_.Height <= this.ClientSize.Height) {
				psMenu_.Location = new Point(
					this.ClientRectangle.Width - psMenu_.Width,
					(this.ClientRectangle.Height - psMenu_.Height) / 2);
				this.Controls.Add(psMenu_);
				lastFocusCtrl_ = (curView_ != null) ? curView_.ActiveControl : null;
				menuShowing_ = true;
				psMenu_.Show();
			}
		}
		public void CloseMenu()
		{
			if (psMenu_ != null) {
				psMenu_.CloseMenu();
			}
		}
		/// <summary>
		/// Called back by the menu panel when it closes; the panel is removed and disposed, and
		/// focus is restored.
		/// </summary>
		void IMenuParent.MenuClosed()
		{
			menuShowing_ = false;
			if (psMenu_ != null) {
				this.Controls.Remove(psMenu_);
				psMenu_.Dispose();
				psMenu_ = null;
			}
			if (lastFocusCtrl_ != null) {
				lastFocusCtrl_.Focus();
			} else if (curView_ != null) {
				curView_.Focus();
			}
		}

		#region Instance property & static methods
		private static PSAppForm instance_;
		/// <summary>
		/// Last recorded client width divided by 1920, falling back to the primary screen width
		/// before any instance exists and to 1.0 on any exception; for example, 1280 gives 0.667.
		/// </summary>
		internal static float ActiveFormRatio
		{
			get {
				float ratio;
				try {
					if (instance_ != null) {
						ratio = instance_.LastClientSize.Width / 1920f;
					} else {
						ratio = Screen.PrimaryScreen.Bounds.Width / 1920f;
					}
				} catch (Exception) {
					ratio = 1.0f;
				}
				return ratio;
			}
		}
		#endregion

		#region dialog management
		/// <summary>
		/// Holds a single dialog: the first one registered stays until it closes, and closing any
		/// other dialog leaves it untouched.
		/// </summary>
		private static Form activeDialog_;
		internal static void DialogShown(Form dlg)
		{
			if (activeDialog_ == null) {
				activeDialog_ = dlg;
			}
		}

		internal static void DialogClosed(Form dlg)
		{
			if (activeDialog_ == dlg) {
				activeDialog_ = null;
			}
		}
		#endregion

	}
}
