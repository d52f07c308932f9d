[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace daldenia.PSResourceLib.Tests
{
	/// <summary>
	/// Loads the skin that ships with the library (res/Control.xml beside the test runner), once.
	/// </summary>
	static class Skin
	{
		public static void Load()
		{
			if (!PSResource.Initialized) PSResource.Initialize("Control");
		}
	}
}
