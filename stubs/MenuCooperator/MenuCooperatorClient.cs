// A stand-in for the menu program's cooperation client: the menu program is a host this build
// can't have, so this keeps only the members PSAppForm uses, and Revert prints what it is handed.
using System;
using System.Drawing;

namespace daldenia.PureSpace.Cooperator
{
	/// <summary>
	/// Window state handed to the menu program.
	/// </summary>
	public class WindowBoundsData
	{
		public bool Maximized { get; set; }
		public Rectangle Bounds { get; set; }
	}

	/// <summary>
	/// Stand-in client of the menu program.
	/// </summary>
	public class MenuCooperatorClient : IDisposable
	{
		/// <summary>
		/// Asks the menu program to come back with the given window state; here it only prints it.
		/// </summary>
		public void Revert(WindowBoundsData bounds)
		{
			Console.WriteLine("MenuCooperatorClient.Revert: Bounds={0} Maximized={1}", bounds.Bounds, bounds.Maximized);
		}

		public void Dispose()
		{
		}
	}
}
