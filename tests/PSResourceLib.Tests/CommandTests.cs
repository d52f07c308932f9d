/*
 * Checks how keys reach PS controls inside a shown PSDialog. Each test builds its controls, and
 * InDialog puts them in a KeyDialog, shows it, runs the test body and closes it. KeyDialog.Press
 * hands one key to the dialog's ProcessCmdKey, so the dialog decides whether the active control or
 * the dialog itself handles it. The skin is loaded before every test.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;
using Xunit;

namespace daldenia.PSResourceLib.Tests
{
	/// <summary>
	/// Sharing the "PSResource" collection with FrameworkTests stops xUnit from running these tests
	/// in parallel with that class, which swaps the global resource with PSResource.Initialize.
	/// </summary>
	[Collection("PSResource")]
	public class CommandTests
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so the skin is loaded again before every
		/// test.
		/// </summary>
		public CommandTests()
		{
			Skin.Load();
		}

		/// <summary>Presses a key as the message loop would: WM_KEYDOWN through ProcessCmdKey.</summary>
		class KeyDialog : PSDialog
		{
			public bool Press(Keys key)
			{
				Message m = Message.Create(Handle, 0x0100, (IntPtr)(int)key, IntPtr.Zero);
				// The result tells whether the key was handled; some tests assert on it and some
				// ignore it.
				return ProcessCmdKey(ref m, key);
			}
		}

		/// <summary>Shows a dialog holding the controls, runs the test and closes the dialog as a user would.</summary>
		static void InDialog(Action<KeyDialog> test, params Control[] controls)
		{
			using (var dlg = new KeyDialog { ClientSize = new Size(400, 500) })
			{
				dlg.Controls.AddRange(controls);
				dlg.Show();
				// The finally closes the dialog even when an assert throws, so a failing test
				// leaves no window shown.
				try { test(dlg); } finally { dlg.Close(); }
			}
		}

		[Fact]
		public void ArrowPageAndEnterKeysDriveTheListBox()
		{
			var list = new PSListBox { Bounds = new Rectangle(10, 70, 300, 300) };
			for (int i = 0; i < 50; i++) list.Items.Add("item " + i);
			list.SelectedItemIndex = 0;
			bool detected = false;
			list.SelectionDetected += (s, e) => detected = true;
			InDialog(dlg => {
				dlg.ActiveControl = list;
				Assert.True(dlg.Press(Keys.Down));
				Assert.Equal(1, list.SelectedItemIndex);
				// From row 1, PageDown must move further than one row, and PageUp must bring the
				// selection back to exactly 1.
				dlg.Press(Keys.PageDown);
				Assert.True(list.SelectedItemIndex > 2);
				dlg.Press(Keys.PageUp);
				Assert.Equal(1, list.SelectedItemIndex);
				Assert.True(dlg.Press(Keys.Enter));
				Assert.True(detected);
			}, list);
		}

		[Fact]
		public void SpinBoxStepsInEditModeWithoutMovingTheFocus()
		{
			var list = new PSListBox { Bounds = new Rectangle(10, 70, 300, 100) };
			var spin = new PSSpinBox { Bounds = new Rectangle(10, 250, 120, 80), MaxValue = 10 };
			InDialog(dlg => {
				dlg.ActiveControl = spin;
				// Enter puts the spin box into edit mode, so Up steps Value from 0 to 1 instead of
				// moving the focus.
				dlg.Press(Keys.Enter);
				Assert.True(dlg.Press(Keys.Up));
				Assert.Equal(1, spin.Value);
				Assert.Same(spin, dlg.ActiveControl);
				// Out of edit mode the spin box passes Up on and the dialog moves the focus.
				dlg.Press(Keys.Enter);
				dlg.Press(Keys.Up);
				Assert.Equal(1, spin.Value);
				Assert.Same(list, dlg.ActiveControl);
			}, list, spin);
		}

		[Fact]
		public void DigitKeysFillTheZipCodeInOrder()
		{
			var zip = new PSZipCodeInputControl { Bounds = new Rectangle(10, 70, 300, 80) };
			InDialog(dlg => {
				dlg.ActiveControl = zip;
				// Top-row digits and numpad digits are both taken, and the seven digits fill the
				// value from left to right.
				foreach (Keys k in new[] { Keys.D9, Keys.NumPad0, Keys.D1, Keys.NumPad2, Keys.D3, Keys.D4, Keys.D5 })
					Assert.True(dlg.Press(k));
				Assert.Equal("9012345", zip.Value);
			}, zip);
		}
	}
}
