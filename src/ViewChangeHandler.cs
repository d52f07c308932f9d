namespace daldenia.PSResourceLib
{
	/// <summary>
	/// 他のビューへの移動時の処理を行うデリゲート
	/// ビューが切り替わった際に呼び出されるハンドラです。
	/// </summary>
	/// <param name="view">切り替わった後のビュー</param>
	public delegate void ViewChangeHandler(Controls.PSView view);
}
