namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// A control that receives commands. Forms and dialogs offer each command to the focused
	/// control and its parents, innermost first.
	/// </summary>
	public interface IPSCommandReceiver
	{
		PSCommandResult OnPSCommand(PSCommandEventArgs e);
	}
}
