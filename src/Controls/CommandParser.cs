using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// Turns keys and app commands into PSCommands and hands each to the handler.
	/// </summary>
	public class CommandParser
	{
		/// <summary>
		/// Keyboard keys and their commands; the digit keys are added by the static constructor.
		/// </summary>
		static readonly Dictionary<Keys, PSCommands> keyMap_ = new Dictionary<Keys, PSCommands>
		{
			{ Keys.Up, PSCommands.Up },				{ Keys.Down, PSCommands.Down },
			{ Keys.Left, PSCommands.Left },			{ Keys.Right, PSCommands.Right },
			{ Keys.Enter, PSCommands.Ok },			{ Keys.Escape, PSCommands.Cancel },
			{ Keys.Back, PSCommands.Back },			{ Keys.Apps, PSCommands.Menu },
			// Mono on X gives the menu key as Keys.None, so F10 is the menu key there too.
			{ Keys.F10, PSCommands.Menu },
			{ Keys.Home, PSCommands.Top },			{ Keys.End, PSCommands.End },
			{ Keys.PageUp, PSCommands.ListPrev },	{ Keys.PageDown, PSCommands.ListNext },
			{ Keys.F1, PSCommands.Blue },			{ Keys.F2, PSCommands.Red },
			{ Keys.F3, PSCommands.Green },			{ Keys.F4, PSCommands.Yellow },
			{ Keys.Multiply, PSCommands.NumAsterisk },	{ Keys.Shift | Keys.D3, PSCommands.NumSharp },
			{ Keys.Delete, PSCommands.DateSelectReset },
		};

		static CommandParser()
		{
			// 0-9 on the main row and the keypad; Num0 follows Num9.
			for (int i = 0; i <= 9; i++) {
				PSCommands cmd = (i == 0) ? PSCommands.Num0 : PSCommands.Num1 + (i - 1);
				keyMap_.Add(Keys.D0 + i, cmd);
				keyMap_.Add(Keys.NumPad0 + i, cmd);
			}
		}

		const int APPCOMMAND_BROWSER_BACKWARD = 1;

		readonly PSCommandHandler handler_;

		/// <summary>
		/// isMainWindow and owner name the window the input is for; raw input is not
		/// registered, so neither changes the translation.
		/// </summary>
		public CommandParser(bool isMainWindow, Control owner, PSCommandHandler handler)
		{
			handler_ = handler;
		}

		/// <summary>
		/// Translates a key; returns true when it is a command and the handler handled it.
		/// </summary>
		public bool ProcessKeyDown(Keys keyData)
		{
			PSCommands cmd;
			return keyMap_.TryGetValue(keyData, out cmd) && handler_(cmd);
		}

		/// <summary>
		/// Translates a WM_APPCOMMAND code; the browser Back button gives Back.
		/// </summary>
		public void ProcessAppCommand(int appCommand)
		{
			if (appCommand == APPCOMMAND_BROWSER_BACKWARD) {
				handler_(PSCommands.Back);
			}
		}

		/// <summary>
		/// WM_INPUT. Raw HID input is not decoded; remote keys that arrive as keyboard keys go
		/// through ProcessKeyDown.
		/// </summary>
		public void ProcessInput(int code, IntPtr hRawInput)
		{
		}
	}
}
