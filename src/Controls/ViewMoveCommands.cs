using System.Windows.Forms;
using System.Diagnostics.Contracts;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// リンク先のウバを移動させる操作を表すコマンド
	/// </summary>
	public enum ViewMoveCommands
	{
		/// <summary>
		/// 一つ戻る
		/// </summary>
		Back,
		/// <summary>
		/// メニューに戻る
		/// </summary>
		GotoMenu,
		/// <summary>
		/// プレイ画面に戻る
		/// </summary>
		BackToPlayView,
	}
}
