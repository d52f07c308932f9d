namespace daldenia.PSResourceLib
{
	/// <summary>
	/// 他のビューへの移動時の処理を行うデリゲート
	/// </summary>
	public delegate void ViewChangeHandler(Controls.PSView view);
}
