using System;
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
		internal static int timeBeginPeriod(uint period)
		{
			return WinAPI.IsWindows ? beginPeriod(period) : 0;
		}
		/// <summary>
		/// Each timeBeginPeriod call must be matched by timeEndPeriod with the same period value.
		/// </summary>
		internal static int timeEndPeriod(uint period)
		{
			return WinAPI.IsWindows ? endPeriod(period) : 0;
		}
		/// <summary>
		/// 現在のシステムクロックを取得する（ポーリングによる精度）
		/// Without winmm (not Windows) the periods are left alone and the time is
		/// Environment.TickCount, also milliseconds since system start.
		/// </summary>
		internal static uint timeGetTime()
		{
			return WinAPI.IsWindows ? getTime() : (uint)Environment.TickCount;
		}

		[DllImport("winmm.dll", EntryPoint = "timeBeginPeriod")]
		static extern int beginPeriod(uint period);
		[DllImport("winmm.dll", EntryPoint = "timeEndPeriod")]
		static extern int endPeriod(uint period);
		[DllImport("winmm.dll", EntryPoint = "timeGetTime")]
		static extern uint getTime();
	}
}
