using System;

namespace daldenia.PSResourceLib {
	/// <summary>
	/// 内部的に利用するユーティリティです。
	/// </summary>
	static class PSTools {
		/// <summary>
		/// Dispose するやつ、null ならば何もしない
		/// </summary>
		/// <typeparam name="T">Dispose するやつの型</typeparam>
		/// <param name="obj">Dispose するやつ</param>
		public static void SafeDispose<T>(ref T obj) where T : class, IDisposable {
			// Calling it again on the same variable does nothing, because the reference is nulled
			// through ref.
			if (obj != null) {
				obj.Dispose();
				obj = null;
			}
		}
	}
}
