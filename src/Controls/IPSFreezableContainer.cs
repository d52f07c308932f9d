/*
 * Gives a container a read-only Size, RatioOffset, that reports the enlargement ratio it holds.
 */
using System.Windows.Forms;
using System.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	public interface IPSFreezableContainer
	{
		/// <summary>
		/// このインスタンスが保持している拡大率を取得する
		/// </summary>
		Size RatioOffset { get; }
	}
}
