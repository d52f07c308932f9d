/*
 * Suspends drawing of a control's window through LockWindowUpdate and releases it on Dispose only
 * if the lock was taken; a control not yet created is left alone.
 */
using System;
using System.Windows.Forms;

namespace daldenia.PSResourceLib
{
	/// <summary>
	/// LockWindowUpdateを制御するオブジェクトです。
	/// </summary>
	public class WindowUpdateLock : IDisposable
	{
		private Control ctrl_;
		private bool locked_;

		/// <summary>
		/// 新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="ctrl">描画を止めるコントロール。</param>
		public WindowUpdateLock(Control ctrl)
		{
			if(ctrl.Created == false) return;
			ctrl_ = ctrl;
			if(WinAPI.LockWindowUpdate(ctrl.Handle)) locked_ = true;
		}

		public void Dispose()
		{
			if(ctrl_ != null && locked_) WinAPI.LockWindowUpdate(IntPtr.Zero);
		}
	}
}
