using System;
using System.Windows.Forms;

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

	/// <summary>
	/// Delivers input as the message loop does.
	/// </summary>
	static class Input
	{
		/// <summary>Key down and up: PreProcessMessage, then the window procedure.</summary>
		public static void Press(Control c, Keys key)
		{
			foreach (int msg in new[] { 0x100, 0x101 })
			{
				Message m = Message.Create(c.Handle, msg, (IntPtr)(int)key, IntPtr.Zero);
				if (!c.PreProcessMessage(ref m)) c.WindowTarget.OnMessage(ref m);
			}
			Application.DoEvents();
		}

		/// <summary>A mouse message (0x201 down, 0x202 up, 0x200 move) at a client point.</summary>
		public static void Mouse(Control c, int msg, int x, int y)
		{
			Message m = Message.Create(c.Handle, msg, (IntPtr)(msg == 0x202 ? 0 : 1), (IntPtr)((y << 16) | x));
			c.WindowTarget.OnMessage(ref m);
		}

		public static void Click(Control c, int x, int y)
		{
			Mouse(c, 0x201, x, y);
			Mouse(c, 0x202, x, y);
		}
	}
}
