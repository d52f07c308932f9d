namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// メニューとして動作するパネル
	/// </summary>
	interface IMenuPanel
	{
		/// <summary>
		/// 親コントロール上でメニューが閉じるときの処理
		/// </summary>
		void CloseOwn();
		/// <summary>
		/// フォーカスを得ているかどうかを取得する
		/// </summary>
		bool Focused { get; }
		/// <summary>
		/// コマンド処理を行う
		/// </summary>
		/// <returns>命令が取得できた場合はtrue, そうでない場合はfalse</returns>
		bool ProcessCommand(PSCommands cmd);
	}
}
