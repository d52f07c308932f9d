/*
 * Drives the library's menus through a PSAppForm subclass whose Press hands a key-down straight to
 * ProcessCmdKey. Each test loads the shared skin and builds a menu with items. It then checks
 * which click fired, by reading the item text from MenuClickEventArgs, and counts the open menu
 * panels.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;
using Xunit;

namespace daldenia.PSResourceLib.Tests
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another, and ResourceTests shares this
	/// collection while it replaces the process-wide PSResource.
	/// </summary>
	[Collection("PSResource")]
	public class MenuTests
	{
		/// <summary>A main window with one view; keys go in as the message loop would send them.</summary>
		class MenuForm : PSAppForm
		{
			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);
				SetActiveView(new PSView());
			}

			public bool Press(Keys key)
			{
				// 0x0100 is WM_KEYDOWN with the key code as wParam; the return value says whether
				// the form handled the key.
				Message m = Message.Create(Handle, 0x0100, (IntPtr)(int)key, IntPtr.Zero);
				return ProcessCmdKey(ref m, key);
			}

			public Control[] Panels
			{
				get { return Controls.Cast<Control>().Where(c => c.GetType().Name == "PSMenuPanel").ToArray(); }
			}
		}

		static PSMenuItem[] items(EventHandler click, params PSMenuItem[] more)
		{
			return new[] { new PSMenuItem("One", click), PSMenuItem.Separator, new PSMenuItem("Two", click) }.Concat(more).ToArray();
		}

		[Fact]
		public void ShownMenuMovesPastSeparatorsAndRaisesTheSelectedItemsClick()
		{
			Skin.Load();
			string clicked = null;
			EventHandler click = (s, e) => clicked = ((MenuClickEventArgs)e).MenuItem.Text;
			using (var form = new MenuForm())
			{
				form.Show();
				form.ShowMenu(items(click, new PSMenuItem("Three", click)));
				Assert.Equal(form.ClientSize.Width, form.Panels.Single().Right);
				Assert.True(form.Press(Keys.Down));
				// Down, Down, Up must end on Two, so no move stops on the separator; Enter then
				// clicks Two and closes the panel.
				form.Press(Keys.Down);
				form.Press(Keys.Up);
				Assert.Null(clicked);
				Assert.True(form.Press(Keys.Enter));
				Assert.Equal("Two", clicked);
				Assert.Empty(form.Panels);
			}
		}

		[Fact]
		public void MenuShownBeforeAnyViewClosesAgain()
		{
			Skin.Load();
			using (var form = new MenuForm())
			{
				// Without Show, OnLoad has not run, so no view is set when the menu opens.
				form.ShowMenu(items(null));
				Assert.Single(form.Panels);
				form.CloseMenu();
				Assert.Empty(form.Panels);
			}
		}

		[Fact]
		public void SubMenuOpensOnItsItemAndLeftClosesOnlyIt()
		{
			Skin.Load();
			string clicked = null;
			EventHandler click = (s, e) => clicked = ((MenuClickEventArgs)e).MenuItem.Text;
			using (var form = new MenuForm())
			{
				form.Show();
				form.ShowMenu(items(click, new PSMenuItem { Text = "More", SubMenu = items(click) }));
				form.Press(Keys.End);
				form.Press(Keys.Enter);
				Assert.Equal(2, form.Panels.Length);
				form.Press(Keys.Left);
				Assert.Single(form.Panels);
				form.Press(Keys.Enter);
				// One Down from the reopened submenu has to land on its Two, past the separator,
				// and clicking it closes every panel.
				form.Press(Keys.Down);
				form.Press(Keys.Enter);
				Assert.Equal("Two", clicked);
				Assert.Empty(form.Panels);
			}
		}
	}
}
