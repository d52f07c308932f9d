namespace daldenia.PSResourceLib {
	/// <summary>
	/// ビューが切り替わった際に呼び出されるハンドラです。
	/// </summary>
	/// <param name="view">切り替わった後のビュー</param>
	public delegate void ViewChangeHandler(Controls.PSView view);

}
