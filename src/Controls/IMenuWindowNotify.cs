using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// IMenuWindowを持つ親コントロールへの通知を定義する
	/// </summary>
	interface IMenuWindowNotify
	{
		/// <summary>
		/// メニューが開くときの通知
		/// </summary>
		void MenuOpening();
		/// <summary>
		/// メニューが閉じたときの通知
		/// </summary>
		void MenuClosed();
	}
}
