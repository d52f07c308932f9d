using System;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// Flags are bit values and may be combined, e.g. NeedHilite | DirectDrawing is 0x000C.
	/// </summary>
	[Flags]
	public enum PSControlOption
	{
		None = 0,
		/// <summary>
		/// 画像の読み込みやサイズ拡大などの描画も凍結する
		/// </summary>
		FreezePainting = 0x0001,
		/// <summary>
		/// ImageElementに非透過プロパティが付くものはサイズ
		/// の変更で描画領域をカバーできる場合もこれ
		/// </summary>
		OpaqueFullImage = 0x0002,
		/// <summary>
		/// 描画が簡略で各自描画を行う
		/// </summary>
		DirectDrawing = 0x0004,
		/// <summary>
		/// 親に通知、親はハイライトにする
		/// </summary>
		NeedHilite = 0x0008,

		/// <summary>
		/// OnPaintBackgroundを発生させない（自身の描画を一切しない）
		/// 親コントロールが有効になっていると親の位置と自分の位置の差で
		/// なんとかする必要が出てくるよ
		/// </summary>
		ParentPainting = 0x0010,
		/// <summary>
		/// 描画を行わない OnPaintまで含めて描画を行わなくする
		/// </summary>
		NoBackground = 0x0020,
	}
}
