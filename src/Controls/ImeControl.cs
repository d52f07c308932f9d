using System;
using System.Runtime.InteropServices;
namespace daldenia.PSResourceLib.Controls {
	static class ImeControl {
		[DllImport("imm32.dll")]
		static extern IntPtr ImmGetDefaultIMEWnd(IntPtr hwnd);
		[DllImport("user32.dll")]
		static extern IntPtr SendMessage(IntPtr hwnd, int msg, int wParam, int lParam);
		const int WM_IME_CONTROL = 0x283;
		const int IMC_CLOSESTATUSWINDOW = 33;
		const int IMC_OPENSTATUSWINDOW = 34;
		public static void ShowImeWindow( IntPtr wnd, bool open ) {
			// Messages go to the default IME window of the given window; with none, nothing is
			// sent. Without imm32 (not Windows) there is none.
			if (!WinAPI.IsWindows) return;
			IntPtr Imw = ImmGetDefaultIMEWnd(wnd);
			if (Imw != IntPtr.Zero) SendMessage(Imw, WM_IME_CONTROL, open ? IMC_OPENSTATUSWINDOW : IMC_CLOSESTATUSWINDOW, 0);
		}
	}
}
