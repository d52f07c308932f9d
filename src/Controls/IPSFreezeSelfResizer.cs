/*
 * Lets a frozen control apply a ratio-scaled rectangle to itself through a single method,
 * SetRatioBounds.
 */
using System.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// 凍結対象のコントロールがLocationとSize以外の値の変更が必要となって
	/// クラスCAN側が個別の処理を書かなくてすむ様にするためのインターフェイス
	/// </summary>
	public interface IPSFreezeSelfResizer
	{
		void SetRatioBounds(Rectangle rec);
	}
}
