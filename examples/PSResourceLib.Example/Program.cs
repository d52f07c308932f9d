/*
 * Starts the example program by loading the "Control" resource, showing a splash built from the
 * wallpaper, then running a bootstrap window around MainForm. MainForm owns a StackedViewManager
 * and passes its view changes to SetActiveView. On load it fills the screen and opens an
 * ExampleView with the sample controls, and its command handler drives the popup menu and the view
 * stack. Every ExampleView shares one design size, one font and the wallpaper background.
 * SampleDialog is the dialog the menu opens.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;
using daldenia.PSResourceLib.Drawing;

namespace daldenia.PSResourceLib.Example
{
	/// <summary>
	/// The example: a main window whose first view holds one of each control.
	/// Keys: the menu key (Apps, or F10) or a right click opens the popup menu, Backspace pops the second view,
	/// the view-move bar's menu button (BackToMenu) reverts to the menu program.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			// Runs before the splash and the views, which read images through PSResource.Instance.
			PSResource.Initialize("Control");
			// The wallpaper is copied into a new 480x270 bitmap, half the 960x540 design size on
			// each side.
			SplashWindow.ShowSplash(new Bitmap(PSResource.Instance.GetControl("Wallpaper").GetImage("wallpaper").Image, 480, 270), "example");
			Application.Run(new PSBootstrapWindow(new MainForm(), true));
		}
	}

	class MainForm : PSAppForm
	{
		private StackedViewManager views_ = new StackedViewManager();

		public MainForm()
		{
			Text = "PSResourceLib example";
			// Subscribed here, before OnLoad opens the first view, so a ViewChanged raised by that
			// opening reaches SetActiveView.
			views_.ViewChanged += SetActiveView;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Fills the screen also where no window manager maximizes the window (Xvfb).
			Bounds = Screen.PrimaryScreen.Bounds;
			// Opened after Bounds is set, so the view starts on a window that already covers the
			// screen.
			views_.OpenView(new ExampleView(allControls()), false);
		}

		/// <summary>
		/// Returns true when the command is handled here; any command not listed returns false.
		/// </summary>
		protected override bool OnPSCommand(PSCommands cmd)
		{
			switch (cmd)
			{
			case PSCommands.Menu:
			case PSCommands.RightClicked:
				// The menu key and a right click open the same menu, and its items are built anew
				// each time it opens.
				ShowMenu(new PSMenuItem[] {
					new PSMenuItem("Message box", (s, e) => MessageDialog.Show("A message from the menu.", "MessageDialog", MessageBoxButtons.OKCancel, MessageBoxIcon.Question)),
					new PSMenuItem("Dialog", (s, e) => new SampleDialog().ShowDialog(this)),
					PSMenuItem.Separator,
					new PSMenuItem("Second view", (s, e) => views_.PushView(new ExampleView(new PSLabel { Text = "Second view: Backspace goes back", Bounds = new Rectangle(40, 40, 600, 40) }), false)),
				});
				return true;
			case PSCommands.Back:
				// Keeps the base view: with only one view on the stack, Back does nothing but
				// still returns true, so the key counts as handled.
				if (views_.StackedViewCount > 1)
				{
					views_.PopView();
				}
				return true;
			case PSCommands.BackToMenu:
				// Whether the command counts as handled is whatever RevertToMainMenu returns.
				return RevertToMainMenu();
			}
			return false;
		}

		private static Control[] allControls()
		{
			// The header's single column is 330 wide, the same as the list, so it spans the whole
			// list.
			var list = new PSListBox { Bounds = new Rectangle(380, 70, 330, 250), Header = new PSHeader { Height = 30, Column = new[] { new ColumnData { Text = "PSListBox", Size = 330 } } } };
			// Adds the rows "Item 1" through "Item 20".
			for (int i = 1; i <= 20; i++)
			{
				list.Items.Add(new PSListBox.ColumnItem(new object[] { "Item " + i }));
			}
			var combo = new PSComboBox { Bounds = new Rectangle(20, 220, 200, 32) };
			combo.Items.Add("PSComboBox");
			// Selects the only item, so the box shows text instead of starting with nothing
			// chosen.
			combo.SelectedItemIndex = 0;
			var path = new PSPathLabel { Bounds = new Rectangle(20, 145, 330, 28) };
			path.SetPath(new[] { "PSPathLabel", "Videos", "2024" });
			var hdd = new PSHddSpaceBar { Bounds = new Rectangle(20, 400, 330, 20) };
			// The handler returns 40 for whatever drive it is asked about.
			hdd.SetDriveFreeSpaceRatioQueryHandler((s, d) => 40);
			hdd.Drives = new[] { "/" };
			var info = new PSInputInfoBar { Bounds = new Rectangle(380, 490, 560, 36) };
			info.SetInfo(new[] { new InputInfoData(RCKeys.Menu, "Menu"), new InputInfoData(RCKeys.Back, "Back"), new InputInfoData(RCKeys.Enter, "OK") });
			var panel = new PSPanel { Bounds = new Rectangle(740, 180, 200, 60) };
			panel.Controls.Add(new PSLabel { Text = "PSPanel", Bounds = new Rectangle(10, 10, 180, 40) });
			var mapped = new PSMappedLayoutPanel { Bounds = new Rectangle(740, 250, 200, 70) };
			var mappedButton = new PSButton { Text = "Mapped" };
			mapped.Controls.Add(mappedButton);
			// Centres the button in the panel with a 10-pixel margin on each side.
			mapped.SetTablePosition(mappedButton, ControlAlignment.MiddleCenter);
			mapped.SetAlignmentMargin(mappedButton, new Padding(10));
			// Bounds are in 960x540 design pixels, and the rightmost edges stop at 940 (740+200,
			// 380+560), leaving the same 20-pixel margin as the left column.
			return new Control[] {
				new PSButton { Text = "PSButton", Bounds = new Rectangle(20, 20, 140, 36) },
				new PSImageButton { ResourceName = "ImageButton", Bounds = new Rectangle(180, 20, 36, 36) },
				new PSImageCheckButton { ResourceName = "ImageCheckButton", Bounds = new Rectangle(230, 20, 36, 36), Checked = true },
				new PSCheckBox { Text = "PSCheckBox", Checked = true, Bounds = new Rectangle(20, 70, 160, 28) },
				new PSRadioBox { Text = "PSRadioBox", Checked = true, Bounds = new Rectangle(190, 70, 160, 28) },
				new PSLabel { Text = "PSLabel", Bounds = new Rectangle(20, 110, 200, 28) },
				path,
				new PSEditBox { Text = "PSEditBox", Bounds = new Rectangle(20, 180, 200, 32) },
				combo,
				new PSSpinBox { MaxValue = 99, Value = 42, Bounds = new Rectangle(240, 180, 110, 72) },
				new PSSliderBar { Maximum = 100, Value = 30, SmallChange = 5, Bounds = new Rectangle(20, 330, 330, 28) },
				new PSProgressBar { Value = 60, Bounds = new Rectangle(20, 370, 330, 20) },
				hdd,
				new PSDateSelectControl { Bounds = new Rectangle(20, 430, 330, 40) },
				new PSZipCodeInputControl { Bounds = new Rectangle(20, 480, 200, 40) },
				new PSTabHeader { Tabs = new[] { new TabInfo("PSTabHeader", null), new TabInfo("Tab 2", null) }, Bounds = new Rectangle(380, 20, 560, 36) },
				list,
				new PSVScrollBar { Maximum = 100, Bounds = new Rectangle(715, 70, 20, 250) },
				new PSHScrollBar { Maximum = 100, Bounds = new Rectangle(380, 330, 330, 20) },
				new PSPictureBox { Image = PSResource.Instance.GetControl("Dialog").GetImage("bkgnd").Image, Bounds = new Rectangle(740, 70, 200, 100) },
				panel,
				mapped,
				info,
			};
		}
	}

	/// <summary>
	/// A view laid out at design size (960x540, half of full HD), frozen, with the wallpaper behind it.
	/// </summary>
	class ExampleView : PSView, IViewBackgroundPainter
	{
		/// <summary>
		/// Being params, this takes the single label of the second view as well as the full array.
		/// </summary>
		public ExampleView(params Control[] controls)
		{
			// Bounds are set first, and FreezeBounds runs only after the controls and fonts are in
			// place.
			Bounds = new Rectangle(0, 0, 960, 540);
			ViewBackgroundPainter = this;
			Controls.AddRange(controls);
			// One 12-pixel PSFont instance is shared by every PS control in the view.
			setFont(Controls, new PSFont(SpecialFontType.ResourceDefault, 12, FontStyle.Regular, GraphicsUnit.Pixel));
			FreezeBounds();
		}

		private static void setFont(Control.ControlCollection controls, PSFont font)
		{
			foreach (Control c in controls)
			{
				if (c is PSControl)
				{
					((PSControl)c).Font = font;
				}
				// Recurses for every control, even a non-PS one, so children inside PSPanel and
				// PSMappedLayoutPanel also get the font.
				setFont(c.Controls, font);
			}
		}

		void IViewBackgroundPainter.Paint(Graphics g, Rectangle rec)
		{
			// Paints the wallpaper at the size of the area it is given.
			PSResource.Instance.PaintWallpaper(g, null, rec.Size);
		}
	}

	class SampleDialog : PSDialog
	{
		public SampleDialog()
		{
			Text = "PSDialog";
			ClientSize = new Size(600, 300);
			// The button is centred horizontally: 230 + 140/2 = 300, half of the 600-wide client
			// area.
			var ok = new PSButton { Text = "Close", Font = new PSFont(SpecialFontType.ResourceDefault, 16, FontStyle.Regular, GraphicsUnit.Pixel), Bounds = new Rectangle(230, 200, 140, 40) };
			// Close ends the ShowDialog call the menu made.
			ok.Click += (s, e) => Close();
			Controls.Add(ok);
		}
	}
}
