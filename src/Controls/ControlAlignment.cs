using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// 配置位置
	/// </summary>
	public enum ControlAlignment
	{
		/// <summary>
		/// 親に合わせず配置する
		/// </summary>
		None,
		/// <summary>
		/// 左上に合わせて配置する
		/// </summary>
		TopLeft,
		/// <summary>
		/// 上に合わせて配置する
		/// </summary>
		TopCenter,
		/// <summary>
		/// 右上に合わせて配置する
		/// </summary>
		TopRight,
		/// <summary>
		/// 左に合わせて配置する
		/// </summary>
		MiddleLeft,
		/// <summary>
		/// 中央に合わせて配置する
		/// </summary>
		MiddleCenter,
		/// <summary>
		/// 右に合わせて配置する
		/// </summary>
		MiddleRight,
		/// <summary>
		/// 左下に合わせて配置する
		/// </summary>
		BottomLeft,
		/// <summary>
		/// 下に合わせて配置する
		/// </summary>
		BottomCenter,
		/// <summary>
		/// 右下に合わせて配置する
		/// </summary>
		BottomRight,
	}
}
