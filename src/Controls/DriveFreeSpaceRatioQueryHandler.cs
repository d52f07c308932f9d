namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// ドライブの空き容量を取得する処理を行うデリゲート
	/// </summary>
	public delegate int DriveFreeSpaceRatioQueryHandler(object sender, string[] drives);
}
