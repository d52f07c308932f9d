namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// タブの情報を表すクラス。
	/// </summary>
	public class TabInfo
	{
		/// <summary>
		/// タブのテキスト。
		/// </summary>
		public string Text;
	}
}
