using daldenia.PSResourceLib.Controls;

namespace daldenia.PSResourceLib
{
	/// <summary>
	/// グローバルプロパティ
	/// </summary>
	public sealed class GlobalProperty
	{
		/// <summary>
		/// マウス長押し検出時間(ms)
		/// </summary>
		public int MouseHoldDetectTime { get; private set; }

		/// <summary>
		/// MouseHoldDetectTime is left at 0 here, because it has only a private setter.
		/// </summary>
		public GlobalProperty()
		{

		}
	}
}
