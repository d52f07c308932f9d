using System;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// Carries one command to the receivers.
	/// </summary>
	public class PSCommandEventArgs : EventArgs
	{
		/// <summary>The command.</summary>
		public PSCommands Command { get; set; }
	}
}
