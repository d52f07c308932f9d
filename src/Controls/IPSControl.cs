namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// ポイントシアターの描画領域位置の拡大率に依存しないコントロールが
	/// 実装すべきインターフェイス
	/// </summary>
	public interface IPSControl
	{
		/// <summary>
		/// Gives the control the skin resource it is to use.
		/// </summary>
		void AttachResource(ResControl rc);
	}
}
