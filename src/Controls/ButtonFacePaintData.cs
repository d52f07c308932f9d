using System.Windows.Forms;
using System.Drawing;

using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// ボタンフェイス描画情報を表すクラス。
	/// </summary>
	public class ButtonFacePaintData
	{
		/// <summary>
		/// 描画を行うGraphics オブジェクト。
		/// </summary>
		public Graphics Graphics;

		/// <summary>
		/// 描画範囲を表す矩形。
		/// </summary>
		public Rectangle Bounds;

		/// <summary>
		/// 描画範囲の内側マージン。
		/// </summary>
		public Padding InnerMargin;

		/// <summary>
		/// ボタンの状態。
		/// </summary>
		public ButtonFaceState State;

		/// <summary>
		/// テキストの塗りつぶしに使用するブラシ。
		/// </summary>
		public Brush TextBrush;

		/// <summary>
		/// ボタンの描画領域と文字列描画領域の間隔。
		/// </summary>
		public int IconTextInterval;
	}
}
