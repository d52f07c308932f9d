namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// メニューの親が利用できる処理を定義する
	/// </summary>
	interface IMenuParent
	{
		/// <summary>
		/// Told to the menu's parent once the menu has closed.
		/// </summary>
		void MenuClosed();
	}
}
