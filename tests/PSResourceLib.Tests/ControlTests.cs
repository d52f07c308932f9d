using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;
using daldenia.PSResourceLib.Drawing;
using daldenia.PSResourceLib.lib;
using Xunit;

namespace daldenia.PSResourceLib.Tests
{
	/// <summary>
	/// One test per control job, each through the control as a view holds it: mouse
	/// messages, keys, commands or properties in; values, events or painted pixels out. The shipped
	/// skin paints each state in one flat colour (src/res/img).
	/// </summary>
	public class ControlTests
	{
		const int Nrm = 0x3C5078, Prs = 0x1E2D46, Dis = 0x646464, Edit = 0xF0F0DC, Well = 0x282828;
		const int OnNrm = 0x32A050, OnHil = 0x5AC878, Line = 0xC8C8C8;

		static PSFont Font12()
		{
			return new PSFont("DejaVu Sans", 12, FontStyle.Regular, GraphicsUnit.Pixel);
		}

		/// <summary>A main window's view holding the controls.</summary>
		static Form Show(params Control[] controls)
		{
			Skin.Load();
			var form = new Form { ClientSize = new Size(640, 480) };
			var view = new PSView();
			view.Controls.AddRange(controls);
			form.Controls.Add(view);
			form.Show();
			return form;
		}

		static Bitmap Paint(PSControl c)
		{
			var bmp = new Bitmap(c.Width, c.Height);
			using (var g = Graphics.FromImage(bmp)) c.OnPaintFace(g);
			return bmp;
		}

		static int Rgb(Bitmap bmp, int x, int y)
		{
			return bmp.GetPixel(x, y).ToArgb() & 0xFFFFFF;
		}

		/// <summary>The first pixel of the colour, scanning rows from y0 down.</summary>
		static Point Find(Bitmap bmp, int rgb, int y0 = 0)
		{
			for (int y = y0; y < bmp.Height; y++)
				for (int x = 0; x < bmp.Width; x++)
					if (Rgb(bmp, x, y) == rgb) return new Point(x, y);
			throw new Xunit.Sdk.XunitException("colour not painted");
		}

		[Fact]
		public void ButtonsClickAndPaintTheirStateImages()
		{
			var btn = new PSButton { Bounds = new Rectangle(10, 70, 120, 40), Text = "OK" };
			var img = new PSImageButton { ResourceName = "ImageButton", Bounds = new Rectangle(10, 120, 60, 30), OpaqueImage = true };
			var chk = new PSImageCheckButton { ResourceName = "ImageCheckButton", Bounds = new Rectangle(10, 160, 60, 30), Checked = true, OpaqueImage = true };
			int clicks = 0;
			btn.Click += (s, e) => clicks++;
			using (Show(btn, img, chk))
			{
				Input.Click(btn, 20, 20);
				Assert.Equal(1, clicks);
				img.Enabled = false;
				Assert.Equal(Dis, Rgb(Paint(img), 30, 15));
				Assert.Equal(OnNrm, Rgb(Paint(chk), 30, 15));
				Assert.True(img.OpaqueImage && chk.OpaqueImage);
			}
		}

		/// <summary>An "img" sheet holds normal states on the left, checked on the right, one state a row; without
		/// Selectable there is no focus row. The skin written here uses tab.png: four flat rows nrm, hil, on_nrm, on_hil.</summary>
		[Fact]
		public void ImageCheckButtonCutsItsSheetIntoRowsWithoutAFocusRow()
		{
			Skin.Load();
			string res = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "res");
			File.WriteAllText(Path.Combine(res, "CheckSheet.xml"), "<psres><ui><ctrl id=\"Sheet\"><image id=\"img\" file=\"img/tab.png\"/></ctrl></ui></psres>");
			PSResource.Initialize("CheckSheet");
			try
			{
				var chk = new PSImageCheckButton { Selectable = false, ResourceName = "Sheet", Bounds = new Rectangle(10, 70, 60, 32) };
				using (Show(chk))
				{
					Input.Mouse(chk, 0x201, 5, 5);
					Assert.Equal(OnNrm, Rgb(Paint(chk), 30, 16));
					Input.Mouse(chk, 0x202, 5, 5);
					chk.Enabled = false;
					Assert.Equal(OnHil, Rgb(Paint(chk), 30, 16));
				}
			}
			finally
			{
				PSResource.Initialize("Control");
			}
		}

		[Fact]
		public void ClickedRadioBoxClearsItsSiblingsAndCheckBoxChecks()
		{
			var r1 = new PSRadioBox { Bounds = new Rectangle(10, 70, 120, 30), Checked = true };
			var r2 = new PSRadioBox { Bounds = new Rectangle(10, 110, 120, 30) };
			var box = new PSCheckBox { Bounds = new Rectangle(10, 150, 120, 30) };
			using (Show(r1, r2, box))
			{
				Input.Click(box, 5, 15);
				Input.Click(r2, 5, 15);
				Assert.False(r1.Checked);
				Assert.True(r2.Checked && box.Checked);
				Assert.Equal(OnNrm, Rgb(Paint(box), 5, 15));
				Assert.Equal(Nrm, Rgb(Paint(r1), 5, 15));
			}
		}

		/// <summary>Levels capped at 40 pixels with a 20 pixel interval: the separators (6 wide, centred) start at 47 and 107.</summary>
		[Fact]
		public void LabelPaintsItsFrameAndPathLabelSpacesEveryLevelByTheInterval()
		{
			var label = new PSLabel { Bounds = new Rectangle(10, 70, 200, 30), BackgroundFrame = true, Text = "Label", ForeColor = Color.Red, Font = Font12() };
			var path = new PSPathLabel { Bounds = new Rectangle(10, 110, 300, 30), MaxLevelWidth = 40, Font = Font12() };
			using (Show(label, path))
			{
				Bitmap bmp = Paint(label);
				Assert.Equal(Well, Rgb(bmp, 150, 20));
				Assert.InRange(Find(bmp, 0xFF0000).X, 8, 100);
				path.Path = new[] { "abcdefghij", "klmnopqrst", "uvwxyzabcd" };
				bmp = Paint(path);
				Assert.Equal(47, Find(bmp, Line).X);
				Assert.Equal(107, Enumerable.Range(60, 100).First(x => Rgb(bmp, x, 15) == Line));
			}
		}

		[Theory]
		[InlineData(10.4f, 3.2f, 10, 3)]
		[InlineData(10.6f, 3.6f, 11, 4)]
		public void SizeRoundsBothSidesToNearest(float w, float h, int rw, int rh)
		{
			Assert.Equal(new Size(rw, rh), new SizeF(w, h).Round());
		}

		[Fact]
		public void ListBoxSelectsTheClickedRowScrollsByWheelAndPaintsItsDisabledHeader()
		{
			var header = new PSHeader { Bounds = new Rectangle(0, 0, 300, 24), Column = new[] { new ColumnData { Text = "Name", Size = -1 } } };
			var list = new PSListBox { Bounds = new Rectangle(10, 70, 300, 200), Font = Font12() };
			for (int i = 0; i < 30; i++) list.Items.Add("item " + i);
			int changes = 0;
			list.SelectionChanged += (s, e) => changes++;
			using (Show(list))
			{
				list.Header = header;
				Rectangle r = list.GetItemBounds(3);
				Input.Click(list, r.X + 5, r.Y + r.Height / 2);
				Assert.Equal(3, list.SelectedItemIndex);
				Assert.Equal(1, changes);
				Message m = Message.Create(list.Handle, 0x020A, (IntPtr)(-120 << 16), IntPtr.Zero);
				list.WindowTarget.OnMessage(ref m);
				Assert.True(list.ViewPosition > 0);
				Assert.Throws<ArgumentException>(() => list.SelectedItemIndex = 30);
				header.Enabled = false;
				Assert.Equal(Dis, Rgb(Paint(header), 2, 12));
				// painting rows leaves the shared StringFormat, which an edit box's TextBox draws with, as it was
				list.Refresh();
				Assert.Equal(StringAlignment.Near, StringFormat.GenericTypographic.LineAlignment);
			}
		}

		/// <summary>A skin without a selected-text brush (TestSkin's PlainList) draws the selected row in the normal colour.</summary>
		[Fact]
		public void ListBoxPaintsAnEmptyColumnItemAndTheSelectedRowWithTheNormalTextBrush()
		{
			var list = new PSListBox { Bounds = new Rectangle(10, 70, 300, 200), Font = Font12() };
			try
			{
				PSResource.Initialize("TestSkin");
				list.Resource = PSResource.Instance.GetControl("PlainList");
			}
			finally
			{
				PSResource.Initialize("Control");
			}
			list.Items.Add(new PSListBox.ColumnItem());
			list.Items.Add(new PSListBox.ColumnItem(new object[] { "text" }));
			using (Show(list))
			{
				list.Header = new PSHeader { Bounds = new Rectangle(0, 0, 300, 24), Column = new[] { new ColumnData { Text = "Name", Size = -1 } } };
				list.SelectedItemIndex = 1;
				Assert.InRange(Find(Paint(list), 0xFF0000).Y, list.GetItemBounds(1).Top, list.GetItemBounds(1).Bottom);
			}
		}

		/// <summary>The shipped skin's scroll bar has a value margin of 2: its 100 pixel track is 104 long, the thumb 24.</summary>
		[Fact]
		public void ScrollBarThumbFollowsTheDragAndItsValueStaysInALoweredRange()
		{
			var bar = new PSVScrollBar { Bounds = new Rectangle(10, 70, 20, 104), Maximum = 100, LargeChange = 10 };
			using (Show(bar))
			{
				// pressing the thumb at 10 and moving nowhere keeps the value; its end of travel is the last value
				Input.Mouse(bar, 0x201, 5, 10);
				Input.Mouse(bar, 0x200, 5, 10);
				Assert.Equal(0, bar.Value);
				Input.Mouse(bar, 0x200, 5, 86);
				Assert.Equal(90, bar.Value);
				Input.Mouse(bar, 0x202, 5, 86);
				bar.Maximum = 95;
				Assert.Equal(85, bar.Value);
			}
		}

		[Fact]
		public void ComboBoxOpensItsListAndTakesTheChosenItem()
		{
			var combo = new PSComboBox { Bounds = new Rectangle(10, 70, 200, 30), Font = Font12() };
			combo.Items.Add("one");
			combo.Items.Add("two");
			combo.Items.Add("three");
			int changes = 0;
			combo.SelectedItemChanged += (s, e) => changes++;
			using (Show(combo))
			{
				Input.Click(combo, 10, 10);
				Form menu = Application.OpenForms.Cast<Form>().Single(f => f.Text == "velromex.PSResourceLib.menu");
				var list = menu.Controls.OfType<PSListBox>().Single();
				Rectangle r = list.GetItemBounds(2);
				// The first press selects the row, the second confirms it and closes the list.
				Input.Click(list, r.X + 5, r.Y + r.Height / 2);
				Input.Mouse(list, 0x201, r.X + 5, r.Y + r.Height / 2);
				Assert.True(menu.IsDisposed);
				Assert.Equal(2, combo.SelectedItemIndex);
				Assert.Equal(1, changes);
			}
		}

		class TabStrip : PSTabHeader
		{
			public void PaintInto(Graphics g, Rectangle rec) { OnPaintFullImage(g, rec); }
		}

		/// <summary>A tab header with no default resource: it is painted with none assigned.</summary>
		class BareTabStrip : TabStrip
		{
			public BareTabStrip() { DefaultResourceName = null; }
		}

		/// <summary>Tabs 120 wide from leftOffset 8 with interval 4: the second spans 132 to 252, and the underline
		/// right of it is the 10 pixels left. (Mono draws a stretched sub-image at most at its own 25 pixel width.)</summary>
		[Fact]
		public void TabHeaderSelectsTheClickedTabAndUnderlinesTheRestOfItsWidth()
		{
			var tabs = new TabStrip { Bounds = new Rectangle(10, 70, 262, 40) };
			tabs.Tabs = new[] { new TabInfo { Text = "A" }, new TabInfo { Text = "B" } };
			int changes = 0;
			tabs.SelectedIndexChanged += (s, e) => changes++;
			using (Show(tabs))
			{
				Input.Click(tabs, 250, 20);
				Assert.Equal(1, tabs.SelectedIndex);
				Assert.Equal(1, changes);
				using (var bmp = new Bitmap(300, 40))
				using (var g = Graphics.FromImage(bmp))
				{
					tabs.PaintInto(g, new Rectangle(0, 0, 262, 40));
					Assert.Equal(OnNrm, Rgb(bmp, 8, 39));
					Assert.Equal(OnNrm, Rgb(bmp, 261, 39));
					Assert.NotEqual(OnNrm, Rgb(bmp, 270, 39));
					using (var bare = new BareTabStrip()) bare.PaintInto(g, new Rectangle(0, 0, 262, 40));
				}
			}
		}

		[Fact]
		public void EditBoxEscapeDiscardsTheEditAndEnterKeepsIt()
		{
			var box = new PSEditBox { Bounds = new Rectangle(10, 70, 200, 30), Text = "old", Font = Font12() };
			using (Show(box))
			{
				var editor = box.Controls.OfType<TextBox>().Single();
				Input.Press(box, Keys.Return);
				Assert.True(editor.Visible);
				editor.Text = "abc";
				Input.Press(editor, Keys.Escape);
				Assert.False(editor.Visible);
				Assert.Equal("old", box.Text);
				Input.Press(box, Keys.Return);
				editor.Text = "abc";
				Input.Press(editor, Keys.Return);
				Assert.False(editor.Visible);
				Assert.Equal("abc", box.Text);
			}
		}

		/// <summary>Box 120x80 with 24x8 buttons one pixel outside it: up at (96,-1), the value area in between.</summary>
		[Fact]
		public void SpinBoxStepsByItsUpButtonAndEntersEditingByAClickOnTheValue()
		{
			var spin = new PSSpinBox { Bounds = new Rectangle(10, 250, 120, 80), MaxValue = 10, Font = Font12() };
			using (Show(spin))
			{
				Paint(spin);
				Input.Click(spin, 108, 3);
				Assert.Equal(1, spin.Value);
				Input.Click(spin, 60, 40);
				Assert.Equal(Edit, Rgb(Paint(spin), 2, 12));
			}
		}

		[Fact]
		public void SliderBarTakesTheValueUnderTheMouse()
		{
			var slider = new PSSliderBar { Bounds = new Rectangle(10, 70, 220, 30), Maximum = 10 };
			int changes = 0;
			slider.ValueChanged += (s, e) => changes++;
			using (Show(slider))
			{
				Input.Mouse(slider, 0x201, 219, 15);
				Assert.Equal(10, slider.Value);
				Input.Mouse(slider, 0x200, 0, 15);
				Input.Mouse(slider, 0x202, 0, 15);
				Assert.Equal(0, slider.Value);
				Assert.Equal(2, changes);
			}
		}

		/// <summary>The down button is pressed and released on itself: the hour steps back and the button stays highlighted.</summary>
		[Fact]
		public void DateSelectStepsTheClickedFieldByItsButtons()
		{
			var date = new PSDateSelectControl { Bounds = new Rectangle(10, 70, 400, 80), ShowDate = false, Font = Font12() };
			date.Date = new DateTime(2020, 1, 1, 10, 30, 0);
			using (Show(date))
			{
				Paint(date);
				Input.Click(date, 20, 40);
				Point down = Find(Paint(date), OnNrm, 40);
				Input.Click(date, down.X + 2, down.Y + 2);
				Assert.Equal(9, date.Date.Hour);
				Assert.Equal(OnHil, Rgb(Paint(date), down.X + 2, down.Y + 2));
			}
		}

		/// <summary>A range over several years: a month typed in a middle year is taken in that year.</summary>
		[Fact]
		public void DateSelectTakesATypedMonthInTheCurrentYearOfALongRange()
		{
			var date = new PSDateSelectControl { Bounds = new Rectangle(10, 70, 400, 80), Font = Font12() };
			date.SetDateRange(new DateTime(2019, 3, 1), new DateTime(2022, 5, 31));
			date.Date = new DateTime(2020, 7, 15);
			using (Show(date))
			{
				foreach (Keys key in new[] { Keys.Return, Keys.D8, Keys.Return }) Input.Press(date, key);
				Assert.Equal(new DateTime(2020, 8, 15), date.Date);
			}
		}

		/// <summary>After an edit, the arrows are gone: a click where the up arrow was changes nothing.</summary>
		[Fact]
		public void ZipCodeArrowsStepTheEditedDigitOnlyWhileEditing()
		{
			var zip = new PSZipCodeInputControl { Bounds = new Rectangle(10, 70, 300, 80), Font = Font12() };
			int completed = 0;
			zip.EditCompleted += (s, e) => completed++;
			using (Show(zip))
			{
				Paint(zip);
				Input.Click(zip, 9, 40);
				Point up = Find(Paint(zip), OnNrm);
				Input.Click(zip, up.X + 2, up.Y + 2);
				zip.OnPSCommand(new PSCommandEventArgs { Command = PSCommands.CancelButton });
				Assert.Equal("1000000", zip.Value);
				Assert.Equal(1, completed);
				Input.Click(zip, up.X + 2, up.Y + 2);
				Assert.Equal("1000000", zip.Value);
				Assert.Equal(1, completed);
			}
		}

		[Fact]
		public void ProgressBarsFillTheirShareAndHddBarReadsTheDrivesGiven()
		{
			var bar = new PSProgressBar { Bounds = new Rectangle(10, 70, 204, 20), Value = 50 };
			var hdd = new PSHddSpaceBar { Bounds = new Rectangle(10, 100, 204, 20) };
			using (Show(bar, hdd))
			{
				Bitmap bmp = Paint(bar);
				Assert.Equal(OnNrm, Rgb(bmp, 50, 10));
				Assert.Equal(Well, Rgb(bmp, 150, 10));
				// half of a range of tens of millions fills the same share
				bar.Maximum = 50000000;
				bar.Value = 25000000;
				bmp = Paint(bar);
				Assert.Equal(OnNrm, Rgb(bmp, 50, 10));
				Assert.Equal(Well, Rgb(bmp, 150, 10));
				Assert.Throws<ArgumentException>(() => bar.Step = 0);
				hdd.Drives = new[] { "/" };
				var root = new DriveInfo("/");
				Assert.InRange(hdd.Value, 100 * root.TotalFreeSpace / root.TotalSize - 1, 100 * root.TotalFreeSpace / root.TotalSize + 1);
			}
		}

		[Fact]
		public void PictureBoxFitsItsImageCentred()
		{
			var pic = new PSPictureBox { Bounds = new Rectangle(10, 70, 200, 100), BackColor = Color.Black };
			using (var red = new Bitmap(20, 20))
			using (Show(pic))
			{
				using (var g = Graphics.FromImage(red)) g.Clear(Color.Red);
				pic.Image = red;
				Bitmap bmp = Paint(pic);
				Assert.Equal(0xFF0000, Rgb(bmp, 100, 50));
				Assert.Equal(0, Rgb(bmp, 20, 50));
			}
		}

		/// <summary>A lone right-aligned item ends at the bar's right edge less the highlight margin (4).</summary>
		[Fact]
		public void InputInfoBarReportsTheCommandOfTheClickedItem()
		{
			var bar = new PSInputInfoBar { Bounds = new Rectangle(10, 70, 600, 40) };
			PSCommands clicked = PSCommands.None;
			bar.InputInfoDataClicked += (s, e) => clicked = e.Command;
			using (Show(bar))
			{
				bar.SetInfo(new[] { new InputInfoData(RCKeys.Enter, "OK"), new InputInfoData(RCKeys.Menu, "Menu") });
				Paint(bar);
				Input.Click(bar, 590, 20);
				Assert.Equal(PSCommands.Menu, clicked);
			}
		}

		[Fact]
		public void ViewFrozenAtARatioScalesItsPanelAndTheirChildren()
		{
			Skin.Load();
			using (var form = new Form { ClientSize = new Size(400, 300) })
			{
				var view = new PSView();
				var panel = new PSPanel { Bounds = new Rectangle(40, 20, 200, 100) };
				var btn = new PSButton { Bounds = new Rectangle(10, 10, 80, 40) };
				panel.Controls.Add(btn);
				view.Controls.Add(panel);
				form.Controls.Add(view);
				form.Show();
				view.Freeze(1);
				Assert.Equal(1, btn.SizeRatio);
				form.ClientSize = new Size(800, 600);
				Assert.Equal(new Rectangle(80, 40, 400, 200), panel.Bounds);
				Assert.Equal(new Rectangle(20, 20, 160, 80), btn.Bounds);
				Assert.Equal(2, btn.SizeRatio);
			}
		}

		/// <summary>LayerLabel (120x24) with a LayerButton (25x25) beside it; the button is pressed and released.</summary>
		[Fact]
		public void LayerButtonPaintsPressedAndClicksBesideItsLabel()
		{
			Skin.Load();
			var layer = new LayerControlBase();
			var label = new LayerLabel(PSResource.Instance.GetControl("LayerLabel")) { Text = "Label" };
			var button = new LayerButton(PSResource.Instance.GetControl("LayerButton"));
			int clicks = 0;
			button.Click += (s, e) => clicks++;
			layer.AddRange(new LayerObject[] { label, button });
			button.X = 120;
			using (var bmp = new Bitmap(145, 25))
			using (var g = Graphics.FromImage(bmp))
			{
				Assert.True(layer.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 130, 10, 0)));
				layer.OnPaint(g);
				Assert.Equal(Prs, Rgb(bmp, 130, 10));
				Assert.InRange(Find(bmp, 0xFFFFFF).X, 0, 119);
				layer.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 130, 10, 0));
				Assert.Equal(1, clicks);
			}
		}

		[Theory]
		[InlineData(0, DialogResult.OK)]
		[InlineData(2, DialogResult.Abort)]
		public void MessageDialogReturnsThePositionOfTheCustomButtonPressed(int index, DialogResult expected)
		{
			Skin.Load();
			var timer = new Timer { Interval = 100 };
			bool placed = false;
			timer.Tick += (s, e) =>
			{
				Form dlg = Application.OpenForms.OfType<MessageDialog>().FirstOrDefault();
				if (dlg == null) return;
				timer.Stop();
				var buttons = dlg.Controls.OfType<PSButton>().OrderBy(b => b.Left).ToArray();
				// the buttons stay where the dialog placed them when it sized itself
				placed = buttons.All(b => b.Left >= 0 && b.Top >= 0);
				Input.Click(buttons[index], 5, 5);
			};
			timer.Start();
			Assert.Equal(expected, MessageDialog.Show(null, "message", "title", new[] { "A", "B", "C" }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1));
			Assert.True(placed);
			timer.Dispose();
		}

		[Fact]
		public void SecondTimingLogWritesItsFile()
		{
			string name = "ControlTests" + Guid.NewGuid().ToString("N");
			using (new PerformLogEnabler(name + "a"))
			{
			}
			using (new PerformLogEnabler(name + "b"))
			{
			}
			string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "velromex", "PSResourceLib");
			string[] logs = Directory.GetFiles(dir, name + "b_*_pfm.txt");
			Assert.Single(logs);
			foreach (string f in Directory.GetFiles(dir, name + "*")) File.Delete(f);
		}
	}
}
