using System.Drawing;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// 描画領域拡大のために凍結機能を持ったコントロールのインターフェイス
	/// またはコンテナとして使われているコントロール
	/// コントロールの拡大率に伴う凍結状態を利用するだけ（描画領域の拡大が必要）など
	/// のプロパティは実装しない
	/// </summary>
	public interface IPSFreezableObject
	{
		/// <summary>
		/// コントロールのリソース上でのサイズと現在表示されているサイズの比
		/// 1=100%拡大、0.5=50%拡大、2=200%拡大
		/// </summary>
		float SizeRatio { get; set; }
		/// <summary>
		/// コントロールの持つ基本寸法？を取得する
		/// </summary>
		Rectangle BaseBounds { get; set; }
		/// <summary>
		/// コントロールが凍結されているかどうかを判定する
		/// </summary>
		bool Freezed { get; }
		/// <summary>
		/// コントロールの凍結を行う
		/// </summary>
		/// <param name="sizeRatio">既に描画されているサイズを基準に割る数</param>
		void Freeze(float sizeRatio);
	}
}
