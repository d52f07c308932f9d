using System.Drawing;
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;

namespace daldenia.PSResourceLib
{
	/// <summary>
	/// 特定のコントロールが自身のBackgroundImage（背景画像）に対する
	/// 描画処理を現在位置から上書きして行わせるためのインターフェイス
	/// </summary>
	public interface IBackgroundPainter
	{
		/// <summary>
		/// 背景に現在位置から上書き描画を行わせる
		/// </summary>
		/// <param name="g">描画に使用するGraphics</param>
		/// <param name="rec">描画領域</param>
		/// <returns>描画が要求された場合はtrue，描画されなかった場合はfalse</returns>
		/// <remarks>現在位置から完全に上書き描画を行う必要あり</remarks>
		bool PaintBackground(Graphics g, Rectangle rec);
	}
}
