using System;
using System.Windows.Forms;
using System.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// WndwsAPIを使用したウィンドウ位置変更API呼びだしのカプセル化によって
	/// 複数コントロールの位置変更を一括して行うためのクラス
	/// </summary>
	public class WindowLocator
	{
		private IntPtr hdwp_ = IntPtr.Zero;
		private bool locating_ = false;
		
		/// <summary>
		/// WindowLocatorクラスを初期化します。
		/// </summary>
		public WindowLocator()
		{
		}
		/// <summary>
		/// 複数のコントロールの位置を同時に変更する場合の処理を開始します。
		/// </summary>
		/// <param name="numControls">変更を行いたいコントロールの数</param>
		/// <remarks>
		/// numControlsには10などではなく、正確な数を与えます。
		/// BeginLocateでは、位置情報を格納する構造体のリストを新規に作成するため
		/// その数を事前に与えることによって、配列の再確保の回数を最小化します。
		/// numControlsの分だけのコントロールの位置を変更することに決めてから
		/// BeginLocateを呼び出してください。
		/// </remarks>
		public void BeginLocate(int numControls)
		{
			// BeginDeferWindowPos returns zero when it cannot allocate the structure for
			// numControls windows; in that case locating_ stays false and AddControl falls back to
			// setting Bounds directly.
			hdwp_ = WinAPI.BeginDeferWindowPos(numControls);

			// 指定したコントロールの個数だけの構造体リストが確保できなかった場合は
			// ロックを行わない。
			locating_ = (hdwp_ != IntPtr.Zero);
		}

		/// <summary>
		/// コントロールの位置を変更するよう予約をします
		/// </summary>
		/// <param name="ctrl">位置を変更するコントロール</param>
		/// <param name="bounds">変更後の位置</param>
		/// <param name="flags">SetWindowPosに渡すフラグ</param>
		/// <remarks>
		/// この関数によりすぐに位置が変更されるのではなく、
		/// 位置の変更を予約するだけです。
		/// この関数を必要なコントロール分呼び出してから、
		/// EndLocate()を呼び出すことによって位置を変更します。
		/// </remarks>
		public void AddControl(Control ctrl, Rectangle bounds, WindowLocateOptions flags)
		{
			// A control without a created window handle cannot be deferred, so it is moved at once
			// through Bounds instead of being batched.
			if (locating_ && hdwp_ != IntPtr.Zero && ctrl.Created) {
				// DeferWindowPos may return a different handle than it was given, so the returned
				// value must replace hdwp_ for the next call and for EndLocate.
				hdwp_ = WinAPI.DeferWindowPos(hdwp_, ctrl.Handle, IntPtr.Zero,
					bounds.X, bounds.Y, bounds.Width, bounds.Height, (uint)flags);
			}
			else {
				ctrl.Bounds = bounds;
			}
		}

		/// <summary>
		/// コントロールの位置・サイズ変更作業の終了を宣言します
		/// </summary>
		public void EndLocate()
		{
			if (locating_ && hdwp_ != IntPtr.Zero) {
				// All reserved moves are applied here in one step; the handle is cleared so a
				// second EndLocate does nothing.
				WinAPI.EndDeferWindowPos(hdwp_);
				hdwp_ = IntPtr.Zero;
				locating_ = false;
			}
		}
	}
}
