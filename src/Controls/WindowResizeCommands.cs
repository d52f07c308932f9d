namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// ウィンドウ処理を行うボタンを押されたとき行う処理を表すコマンド
	/// </summary>
	public enum WindowResizeCommands
	{
		/// <summary>
		/// フルスクりーンモードでは縮小閉じるにする
		/// 縮小状態では拡大に切り替える
		/// </summary>
		MiniMode,
		/// <summary>
		/// フルスクりーンモードで使用した時は，拡大閉じるのために
		/// ウィンドウの縮小化にする
		/// </summary>
		Minimize,
		/// <summary>
		/// 縮小状態→拡大モードで通常モードに切り替える
		/// </summary>
		Restore,//表示を変更しないやつ
		/// <summary>
		/// Close is the command that shuts the window.
		/// </summary>
		Close,
	}
}
