using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace daldenia.PSResourceLib
{
	/// <summary>
	/// user32 の定数と関数です。
	/// Where there is no user32 (Mono outside Windows) each call does the same through WinForms,
	/// or nothing where it has no meaning there.
	/// </summary>
	static class WinAPI
	{
		internal static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

		public const int WM_WINDOWPOSCHANGING = 0x0046;
		public const int WM_NCHITTEST = 0x0084;
		public const int WM_NCLBUTTONDBLCLK = 0x00A3;
		public const int WM_PAINT = 0x000F;
		public const int WM_ERASEBKGND = 0x0014;
		public const int WM_KEYDOWN = 0x0100;
		public const int WM_SYSCOMMAND = 0x0112;
		public const int WM_MOUSEMOVE = 0x0200;
		public const int WM_LBUTTONDOWN = 0x0201;
		public const int WM_RBUTTONDOWN = 0x0204;
		public const int WM_RBUTTONUP = 0x0205;
		public const int WM_MBUTTONDOWN = 0x0207;
		public const int WM_MOUSEWHEEL = 0x020A;
		public const int WM_XBUTTONDOWN = 0x020B;
		public const int WM_SIZING = 0x0214;
		public const int WM_POWERBROADCAST = 0x0218;
		public const int WM_APPCOMMAND = 0x0319;

		public const int SC_MINIMIZE = 0xF020;
		public const int SC_MAXIMIZE = 0xF030;
		public const int SC_CLOSE = 0xF060;
		public const int SC_RESTORE = 0xF120;

		public const int PBT_APMSUSPEND = 0x0004;
		public const int PBT_APMRESUMESUSPEND = 0x0007;
		public const int PBT_APMRESUMEAUTOMATIC = 0x0012;

		public const int GWL_STYLE = -16;
		public const int GWL_EXSTYLE = -20;
		public const int SPI_GETFOREGROUNDLOCKTIMEOUT = 0x2000;
		public const int SPI_SETFOREGROUNDLOCKTIMEOUT = 0x2001;
		const int MF_ENABLED = 0x0000;
		const int MF_GRAYED = 0x0001;

		public static readonly IntPtr HTTRANSPARENT = (IntPtr)(-1);
		public static readonly IntPtr HTCLIENT = (IntPtr)1;
		public static readonly IntPtr HTCAPTION = (IntPtr)2;

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			public static RECT FromRectangle(Rectangle r)
			{
				return new RECT { Left = r.Left, Top = r.Top, Right = r.Right, Bottom = r.Bottom };
			}
			public Rectangle ToRectangle()
			{
				return Rectangle.FromLTRB(Left, Top, Right, Bottom);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct WINDOWPOS
		{
			public IntPtr hwnd;
			public IntPtr hwndInsertAfter;
			public int X;
			public int Y;
			public int Width;
			public int Height;
			public uint flags;
		}

		[Flags]
		public enum SPIF
		{
			None = 0x00,
			SPIF_UPDATEINIFILE = 0x01,
			SPIF_SENDCHANGE = 0x02,
		}

		static class User32
		{
			[DllImport("user32.dll")]
			internal static extern bool LockWindowUpdate(IntPtr hWnd);
			[DllImport("user32.dll")]
			internal static extern bool ValidateRect(IntPtr hWnd, ref RECT rect);
			[DllImport("user32.dll", CharSet = CharSet.Unicode)]
			internal static extern int RegisterWindowMessage(string name);
			[DllImport("user32.dll")]
			internal static extern int GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);
			[DllImport("user32.dll")]
			internal static extern IntPtr GetForegroundWindow();
			[DllImport("user32.dll")]
			internal static extern bool AttachThreadInput(int idAttach, int idAttachTo, bool attach);
			[DllImport("user32.dll")]
			internal static extern IntPtr SetActiveWindow(IntPtr hWnd);
			[DllImport("user32.dll")]
			internal static extern bool SetForegroundWindow(IntPtr hWnd);
			[DllImport("user32.dll")]
			internal static extern bool SystemParametersInfo(uint action, uint param, ref uint pvParam, SPIF winIni);
			[DllImport("user32.dll")]
			internal static extern bool SystemParametersInfo(uint action, uint param, IntPtr pvParam, SPIF winIni);
			[DllImport("user32.dll")]
			internal static extern IntPtr GetSystemMenu(HandleRef hWnd, bool revert);
			[DllImport("user32.dll")]
			internal static extern int EnableMenuItem(IntPtr hMenu, int itemId, int enable);
			[DllImport("user32.dll")]
			internal static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);
			[DllImport("user32.dll")]
			internal static extern int GetWindowLong(HandleRef hWnd, int index);
			[DllImport("user32.dll")]
			internal static extern bool AdjustWindowRectEx(ref RECT rc, int style, bool menu, int exStyle);
			[DllImport("user32.dll")]
			internal static extern IntPtr BeginDeferWindowPos(int numWindows);
			[DllImport("user32.dll")]
			internal static extern IntPtr DeferWindowPos(IntPtr hdwp, IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);
			[DllImport("user32.dll")]
			internal static extern bool EndDeferWindowPos(IntPtr hdwp);
		}

		/// <summary>
		/// Without user32 nothing is locked and false is returned.
		/// </summary>
		public static bool LockWindowUpdate(IntPtr hWnd)
		{
			return IsWindows && User32.LockWindowUpdate(hWnd);
		}

		/// <summary>
		/// Without user32 nothing is validated and false is returned, so the caller leaves the
		/// paint to the default window procedure.
		/// </summary>
		public static bool ValidateRect(IntPtr hWnd, ref RECT rect)
		{
			return IsWindows && User32.ValidateRect(hWnd, ref rect);
		}

		static readonly Dictionary<string, int> messages_ = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Without user32 each name gets its own number from 0xC000 up, the same for the same
		/// name (ignoring case) within the process.
		/// </summary>
		public static int RegisterWindowMessage(string name)
		{
			if (IsWindows) return User32.RegisterWindowMessage(name);
			int msg;
			if (!messages_.TryGetValue(name, out msg)) messages_.Add(name, msg = 0xC000 + messages_.Count);
			return msg;
		}

		/// <summary>
		/// Without user32 a window of this process gives the calling thread's id, others 0.
		/// </summary>
		public static int GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId)
		{
			if (IsWindows) return User32.GetWindowThreadProcessId(hWnd, lpdwProcessId);
			return Control.FromHandle(hWnd) != null ? Thread.CurrentThread.ManagedThreadId : 0;
		}

		/// <summary>
		/// Without user32 this is the application's active form.
		/// </summary>
		public static IntPtr GetForegroundWindow()
		{
			if (IsWindows) return User32.GetForegroundWindow();
			return Form.ActiveForm != null ? Form.ActiveForm.Handle : IntPtr.Zero;
		}

		/// <summary>
		/// Without user32 there are no input queues to attach, and true is returned.
		/// </summary>
		public static bool AttachThreadInput(int idAttach, int idAttachTo, bool attach)
		{
			return !IsWindows || User32.AttachThreadInput(idAttach, idAttachTo, attach);
		}

		/// <summary>
		/// Without user32 the window's form is activated and IntPtr.Zero is returned.
		/// </summary>
		public static IntPtr SetActiveWindow(IntPtr hWnd)
		{
			if (IsWindows) return User32.SetActiveWindow(hWnd);
			Control.FromHandle(hWnd).FindForm().Activate();
			return IntPtr.Zero;
		}

		public static bool SetForegroundWindow(IntPtr hWnd)
		{
			if (IsWindows) return User32.SetForegroundWindow(hWnd);
			SetActiveWindow(hWnd);
			return true;
		}

		/// <summary>
		/// Without user32 nothing is read or set and false is returned.
		/// </summary>
		public static bool SystemParametersInfo(uint action, uint param, ref uint pvParam, SPIF winIni)
		{
			return IsWindows && User32.SystemParametersInfo(action, param, ref pvParam, winIni);
		}

		public static bool SystemParametersInfo(uint action, uint param, uint pvParam, SPIF winIni)
		{
			return IsWindows && User32.SystemParametersInfo(action, param, new IntPtr(pvParam), winIni);
		}

		/// <summary>
		/// Without user32 there is no system menu and IntPtr.Zero is returned.
		/// </summary>
		public static IntPtr GetSystemMenu(HandleRef hWnd, bool revert)
		{
			return IsWindows ? User32.GetSystemMenu(hWnd, revert) : IntPtr.Zero;
		}

		/// <summary>
		/// メニュー項目（コマンドID指定）を有効または灰色にします。
		/// </summary>
		public static void EnableMenuItem(IntPtr hMenu, int itemId, bool enable)
		{
			if (IsWindows) User32.EnableMenuItem(hMenu, itemId, enable ? MF_ENABLED : MF_GRAYED);
		}

		/// <summary>
		/// Without user32 the message goes straight to the control's window procedure; a
		/// WM_SYSCOMMAND of SC_MAXIMIZE, SC_RESTORE or SC_MINIMIZE then sets the form's
		/// WindowState, which the default window procedure does not do there.
		/// </summary>
		public static IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			if (IsWindows) return User32.SendMessage(hWnd, msg, wParam, lParam);
			Control ctrl = Control.FromHandle(hWnd.Handle);
			Message m = Message.Create(hWnd.Handle, msg, wParam, lParam);
			ctrl.WindowTarget.OnMessage(ref m);
			Form f = ctrl as Form;
			if (f != null && msg == WM_SYSCOMMAND) {
				switch (wParam.ToInt32() & 0xfff0) {
				case SC_MAXIMIZE: f.WindowState = FormWindowState.Maximized; break;
				case SC_RESTORE: f.WindowState = FormWindowState.Normal; break;
				case SC_MINIMIZE: f.WindowState = FormWindowState.Minimized; break;
				}
			}
			return m.Result;
		}

		/// <summary>
		/// Without user32 the styles are unknown and 0 is returned.
		/// </summary>
		public static int GetWindowLong(HandleRef hWnd, int index)
		{
			return IsWindows ? User32.GetWindowLong(hWnd, index) : 0;
		}

		/// <summary>
		/// Without user32 rc is left as it is and false is returned.
		/// </summary>
		public static bool AdjustWindowRectEx(ref RECT rc, int style, bool menu, int exStyle)
		{
			return IsWindows && User32.AdjustWindowRectEx(ref rc, style, menu, exStyle);
		}

		/// <summary>
		/// フォームの枠の太さを返します。
		/// </summary>
		public static Padding GetWindowFrameSize(Control f)
		{
			Rectangle r = AdjustWindowRect(f, Rectangle.Empty);
			return new Padding(-r.Left, -r.Top, r.Right, r.Bottom);
		}

		/// <summary>
		/// クライアント領域の矩形から、フォームのスタイルでのウィンドウ矩形を求めます。
		/// Without user32 the frame is the difference of the form's Size and ClientSize: the
		/// same on the left, right and bottom, the rest on top.
		/// </summary>
		public static Rectangle AdjustWindowRect(Control f, Rectangle clientRect)
		{
			RECT rc = RECT.FromRectangle(clientRect);
			if (IsWindows) {
				HandleRef hr = new HandleRef(f, f.Handle);
				User32.AdjustWindowRectEx(ref rc, User32.GetWindowLong(hr, GWL_STYLE), false, User32.GetWindowLong(hr, GWL_EXSTYLE));
			} else {
				int side = (f.Width - f.ClientSize.Width) / 2;
				rc.Left -= side;
				rc.Right += side;
				rc.Bottom += side;
				rc.Top -= f.Height - f.ClientSize.Height - side;
			}
			return rc.ToRectangle();
		}

		/// <summary>
		/// Without user32 IntPtr.Zero is returned, and WindowLocator then sets Bounds itself.
		/// </summary>
		public static IntPtr BeginDeferWindowPos(int numWindows)
		{
			return IsWindows ? User32.BeginDeferWindowPos(numWindows) : IntPtr.Zero;
		}

		public static IntPtr DeferWindowPos(IntPtr hdwp, IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags)
		{
			return IsWindows ? User32.DeferWindowPos(hdwp, hWnd, hWndInsertAfter, x, y, cx, cy, flags) : IntPtr.Zero;
		}

		public static bool EndDeferWindowPos(IntPtr hdwp)
		{
			return IsWindows && User32.EndDeferWindowPos(hdwp);
		}
	}
}
