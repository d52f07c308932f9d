/*
 * Writes a debug-only timing log. PerformLogEnabler starts it on construction and ends it on
 * Dispose or finalization. BeginLog raises timer resolution, opens a UTF-8 file in the application
 * data folder and starts a writer thread. Log builds a tab-separated line, queues it under a lock
 * and signals that thread. EndLog stops and joins the thread, writes what is left, restores timer
 * resolution and closes the file. Because the methods are Conditional("DEBUG"), calls compiled
 * without DEBUG are removed.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// 処理時間計測ログを使えるようにするクラスです。
	/// ```using```ブロック内で使用してください。
	/// </summary>
	public class PerformLogEnabler : IDisposable
	{
		#region プロジェクト名指定
		/// <summary>
		/// インスタンスを作成し、プロジェクト名を指定します。
		/// </summary>
		/// <param name="projectName"></param>
		public PerformLogEnabler(string projectName)
		{
			// BeginLog does nothing while a log is already open, so nested enablers share one file
			// and the first to end closes it.
			PerformLog.BeginLog(projectName);
		}
		#endregion

		#region IDisposable メンバ
		/// <summary>
		/// このインスタンスを開放します。
		/// </summary>
		public void Dispose()
		{
			PerformLog.EndLog();
			GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// 解放し忘れがあった場合に呼ばれます。
		/// </summary>
		~PerformLogEnabler()
		{
			// Dispose suppresses this call, so it cannot end a later log.
			PerformLog.EndLog();
		}
	}

	internal struct PerformWatch : IDisposable
	{
		internal PerformWatch(Control ctrl, string str)
		{
		}

		internal PerformWatch(IntPtr handle, Type type, string str)
			: this(handle, type.Name, str)
		{ }

		internal PerformWatch(IntPtr handle, string name, string str)
		{
		}


		#region IDisposable メンバ

		public void Dispose()
		{
		}

		#endregion
	}

	/// <summary>
	/// 内外処理時間計測ログクラスです。
	/// </summary>
	internal class PerformLog
	{
		/// <summary>
		/// Runs until EndLog interrupts it; the interrupt surfaces in WaitOne and is caught below,
		/// which ends the thread. Each signal drains everything queued so far.
		/// </summary>
		static void writeThreadProc()
		{
			try {
				while ( true ) {
					// An AutoResetEvent resets after releasing the wait, so several Set calls made
					// before the wait resolve into one pass of the drain loop.
					writeRequest_.WaitOne();

					while ( writeQueue_.Count > 0 ) {
						string strout;
						lock ( writeQueue_ ) strout = writeQueue_.Dequeue();

						outStrm_.Write( strout );
					}
				}
			}
			catch {
			}
		}

		static StreamWriter outStrm_;
		static Queue<string> writeQueue_;
		static Thread writeThread_;
		static AutoResetEvent writeRequest_;

		/// <summary>
		/// 処理時間ログの取得を開始します。
		/// 他から参照できません。
		/// </summary>
		/// <param name="projectName">プロジェクト名</param>
		[Conditional("DEBUG")]
		internal static void BeginLog(string projectName)
		{
			if ( outStrm_ == null ) {
				// タイマー精度を上げる
				PerformanceAPI.timeBeginPeriod( 1 );

				// ログファイルの準備
				string logPath, logFile, exportPath;
				DateTime dt = DateTime.Now;
				logPath = Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
					"velromex", "PSResourceLib");
				if ( !Directory.Exists(logPath) ) Directory.CreateDirectory(logPath);
				// The name is the project name, then month, day, hour, minute and second as two
				// digits each, then _pfm.txt. Two runs in the same second, month and day share a
				// name.
				logFile = string.Format(projectName + "_{0:D2}{1:D2}{2:D2}{3:D2}{4:D2}_pfm.txt",
					dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second );
				exportPath = Path.Combine(logPath, logFile);
				// Passing false overwrites any existing file with that name.
				outStrm_ = new StreamWriter(exportPath, false, System.Text.Encoding.UTF8 );

				writeQueue_ = new Queue<string>(30);
				writeRequest_ = new AutoResetEvent(false);

				writeThread_ = new Thread(writeThreadProc);
				writeThread_.Start();
			}
		}

		/// <summary>
		/// 処理時間ログの取得を終了します。
		/// 他から参照できません。
		/// </summary>
		[Conditional("DEBUG")]
		internal static void EndLog()
		{
			if ( outStrm_ != null ) {
				if ( writeThread_ != null ) {
					// Interrupting first lets Join return even while the thread waits for a
					// signal. Exceptions from Join are ignored.
					writeThread_.Interrupt();
					try {
						writeThread_.Join();
					}
					catch {
						;
					}
					writeThread_ = null;
				}
				if ( writeRequest_ != null ) {
					writeRequest_.Close();
					writeRequest_ = null;
				}
				if ( writeQueue_ != null ) {
					// Lines the writer thread had not reached yet are written before the file closes.
					while ( writeQueue_.Count > 0 ) outStrm_.Write( writeQueue_.Dequeue() );
					writeQueue_.Clear();
					writeQueue_ = null;
				}

				// タイマー精度を元に戻す
				PerformanceAPI.timeEndPeriod( 1 );
				outStrm_.Close();
				outStrm_ = null;
			}
		}

		/// <summary>
		/// ログ出力。
		/// ファイル出力。
		/// デバッグ実行時かつBeginLog実行中のみ有効
		/// </summary>
		[Conditional("DEBUG")]
		public static void Log(IntPtr handle, params string[] msgs)
		{
			// Logging is dropped unless the writer thread started by BeginLog still runs; a failed
			// write ends it.
			if ( writeThread_ != null && writeThread_.IsAlive ) {
				// Line format: the handle in eight hex digits, a tab, timeGetTime in milliseconds,
				// then each message after a tab, ending in a newline.
				string strout = string.Format("{0:X8}\t{1:D}",
					handle, PerformanceAPI.timeGetTime());
				if ( msgs != null ) {
					foreach ( string msg in msgs ) {
						strout += "\t" + msg;
					}
				}
				strout += "\n";

				lock ( writeQueue_ ) {
					writeQueue_.Enqueue( strout );
				}
				writeRequest_.Set();
			}

		}
	}

}
