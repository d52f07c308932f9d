using System.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// ビューの背景を描画するためのインターフェイス
	/// </summary>
	public interface IViewBackgroundPainter
	{
		/// <summary>
		/// 背景を描画する
		/// </summary>
		/// <param name="g">描画に使用するGraphics</param>
		/// <param name="rec">描画領域</param>
		void Paint(Graphics g, Rectangle rec);
	}
}
