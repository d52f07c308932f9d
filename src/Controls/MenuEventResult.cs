namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// Returned by IPSMenu handlers to tell the owner what to do next.
	/// </summary>
	public enum MenuEventResult
	{
		/// <summary>
		/// 何もしない
		/// </summary>
		Ignore,
		/// <summary>
		/// とりあえず通過
		/// </summary>
		DoNothing,
		/// <summary>
		/// とりあえず更新処理
		/// </summary>
		NeedRefresh,
		/// <summary>
		/// とりあえず終了
		/// </summary>
		CloseMenu,
		/// <summary>
		/// 現在位置の特定
		/// </summary>
		DetectItem,
	}
}
