using System;
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;

namespace daldenia.PSResourceLib
{
	/// <summary>
	/// メニュー項目の状態
	/// </summary>
	[Flags]
	public enum PSMenuItemStatus
	{
		None = 0,		//普通
		/// <summary>
		/// Flags may be combined, e.g. Disable | Selected.
		/// </summary>
		Disable = 0x1,	//無効かどうか
		Selected = 0x2,	//選択中かどうか
	}
}
