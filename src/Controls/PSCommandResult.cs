namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// What a receiver did with a command. The dispatchers tell three outcomes apart; the other
	/// names are the files' own words for them.
	/// </summary>
	public enum PSCommandResult
	{
		/// <summary>Not handled: the command goes on to the parent, then the view or dialog.</summary>
		Pass,
		/// <summary>Handled: nothing else acts on the command.</summary>
		Done,
		/// <summary>Not handled, and no one else gets it (the key goes on as a key).</summary>
		StopEvent,

		NotHandled = Pass,
		doNothing = Pass,
		False = Pass,
		NotExecuted = Pass,
		Ignore = Pass,
		Handled = Done,
		True = Done,
		Executed = Done,
		Processed = Done,
		Consumed = Done,
		CallDefaultProcess = Done,
		Unconsumed = StopEvent,
		doIgnoreAll = StopEvent,
	}
}
