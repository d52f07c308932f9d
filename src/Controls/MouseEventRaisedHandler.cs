namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// コントロールが上に重ねられたり置かれなかったりしたときに通知を
	/// 行うためのデリゲートで使用されるシグニチャ
	/// </summary>
	/// <param name="show"></param>
	public delegate void MouseEventRaisedHandler(bool show);
}
