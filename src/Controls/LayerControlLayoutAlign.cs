namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// LayerControl内のコントロールのドッキング基準になるコーナー
	/// </summary>
	public enum LayerControlLayoutAlign
	{
		/// <summary>
		/// 長さのの小さい辺を使用する
		/// </summary>
		Near,
		/// <summary>
		/// 長さの中間を使用する
		/// </summary>
		Center,
		/// <summary>
		/// 長さの大きい辺を使用する
		/// </summary>
		Far,
	}
}
