namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// 入力情報データの配置
	/// </summary>
	public enum InputInfoDataAlign
	{
		/// <summary>
		/// Default is -1 so it stays apart from the explicit alignments 0 to 2.
		/// </summary>
		Default = -1,
		Center = 0,
		Left = 1,
		Right = 2,
	}

	/// <summary>
	/// 文章の配置
	/// </summary>
	public enum ItemTextAlign
	{
		Left,
		Center,
		Right,
	}
}
