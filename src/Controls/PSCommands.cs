namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// Input commands that CommandParser makes from keys and that forms, views, menus and
	/// controls receive. The files name one key by several names; those names are aliases with
	/// the same value, declared at the end.
	/// </summary>
	public enum PSCommands
	{
		/// <summary>No command.</summary>
		None,
		Up,
		Down,
		Left,
		Right,
		/// <summary>Enter key.</summary>
		Ok,
		/// <summary>Escape key.</summary>
		Cancel,
		/// <summary>Backspace key.</summary>
		Back,
		/// <summary>Close button of a window.</summary>
		Close,
		/// <summary>Menu (Apps) key.</summary>
		Menu,
		/// <summary>Home key.</summary>
		Top,
		/// <summary>End key.</summary>
		End,
		/// <summary>Page Up key.</summary>
		ListPrev,
		/// <summary>Page Down key.</summary>
		ListNext,
		/// <summary>Colour buttons, F1 to F4.</summary>
		Blue,
		Red,
		Green,
		Yellow,
		/// <summary>Digits. Num1 to Num9 then Num0 must stay consecutive (PSZipCodeInputControl).</summary>
		Num1,
		Num2,
		Num3,
		Num4,
		Num5,
		Num6,
		Num7,
		Num8,
		Num9,
		Num0,
		NumAsterisk,
		NumSharp,
		Reserved5,
		Reserved6,
		Reserved7,
		Reserved8,
		Reserved9,
		/// <summary>Delete key.</summary>
		DateSelectReset,
		LeftClicked,
		RightClicked,
		BackToMenu,
		BackToPlayView,

		// Aliases: names of the same keys in the files that use them.
		MoveUp = Up,
		MoveDown = Down,
		MoveLeft = Left,
		MoveRight = Right,
		DpadUp = Up,
		DpadDown = Down,
		DpadLeft = Left,
		DpadRight = Right,
		Enter = Ok,
		Select = Ok,
		SelectButton = Ok,
		CancelButton = Cancel,
		BackspaceButton = Back,
	}
}
