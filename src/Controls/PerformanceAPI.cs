using System.Runtime.InteropServices;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// 最小スリープ時間？と分解時間？
	/// </summary>
	static class PerformanceAPI
	{
		/// <summary>
		/// 微小時間Sleep時の処理時間を変更する
		/// </summary>
		/// <param name="period">解像度</param>
		[DllImport("winmm.dll")]
		internal static extern int timeBeginPeriod(uint period);
		/// <summary>
		/// Each timeBeginPeriod call must be matched by timeEndPeriod with the same period value.
		/// </summary>
		[DllImport("winmm.dll")]
		internal static extern int timeEndPeriod(uint period);
		/// <summary>
		/// 現在のシステムクロックを取得する（ポーリングによる精度）
		/// </summary>
		[DllImport("winmm.dll")]
		internal static extern uint timeGetTime();
	}
}
