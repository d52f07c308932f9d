namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// Receives a command from CommandParser; returns whether it was handled.
	/// </summary>
	public delegate bool PSCommandHandler(PSCommands cmd);
}
