namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// システムの省電力モードの状態
	/// </summary>
	public enum SystemPowerState
	{
		//手動で復帰したとき
		//自動で復帰したとき
		//↓が通知される理由は、再開(Resume)はバッテリ残量通知のポップアップなど
		//ユーザの通知が必要でないものと
		//ユーザの操作を要求するものがあるが
		//自動でなく、ユーザの操作によって再開したことを
		//アプリが知る方法が用意されていないので。
		ResumeAuto,
		/// <summary>
		/// ResumeAuto and ResumeUser can both arrive for one wake-up.
		/// </summary>
		ResumeUser,
		Suspend,
	}
}
