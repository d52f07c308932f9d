namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// ボタンの表面部(外枠を除く)を描く部分を担当する描画オブジェクトに
	/// 必要な機能を定義するインターフェイス
	/// </summary>
	public interface IButtonFacePainter
	{
		/// <summary>
		/// ボタンにぴったりあうイメージ状態に描画する
		/// </summary>
		void PaintButtonFullImage(ButtonFacePaintData pd);
		/// <summary>
		/// ボタンより小さいイメージ状態に描画する
		/// </summary>
		void PaintButtonSizedImage(ButtonFacePaintData pd);
	}
}
