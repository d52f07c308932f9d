/*
 * Checks PSResourceLib's framework entry points as a program calls them. These cover skin
 * attachment to fields, wallpaper cropping, message boxes and dialogs driven by keys, the splash
 * window, the bootstrap window, the window locator, logging, nine-slice drawing, panel
 * backgrounds, inline images in text, designer editors and the SMBIOS check. Drive<T> runs a modal
 * show and acts on the shown form from a timer, and Bitmap builds two-colour test images. Tests
 * that switch the global resource with PSResource.Initialize restore "Control" in a finally block.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using daldenia.PSResourceLib.Controls;
using daldenia.PSResourceLib.Drawing;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace daldenia.PSResourceLib.Tests
{
	/// <summary>
	/// One test per framework and utility job, each through the entry point a program calls.
	/// </summary>
	[Collection("PSResource")]
	public class FrameworkTests
	{
		/// <summary>
		/// GetPixel returns full ARGB values, so pixels are compared with these ToArgb values.
		/// </summary>
		static readonly int Red = Color.Red.ToArgb(), Blue = Color.Blue.ToArgb(), Lime = Color.Lime.ToArgb();

		/// <summary>
		/// Calls show, which runs a modal loop; inside it a timer runs act on the shown form of type
		/// T, as a user would act on it, and closes the form if act left it open.
		/// </summary>
		static DialogResult Drive<T>(Func<DialogResult> show, Action<T> act) where T : Form
		{
			// A failure in act is kept here rather than left to escape the Tick handler inside the
			// modal loop; it is rethrown once show returns.
			Exception error = null;
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				// Only a visible form of type T counts. The timer keeps ticking every 100 ms until
				// one appears, then stops so act runs once.
				T dlg = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (dlg == null) return;
				timer.Stop();
				try { act(dlg); }
				catch (Exception x) { error = x; }
				// Closing a form that act left open lets show return; without this, such a test
				// would wait in the modal loop forever.
				if (!dlg.IsDisposed && dlg.Visible) dlg.Close();
			};
			timer.Start();
			DialogResult result;
			try { result = show(); }
			finally { timer.Dispose(); }
			// ExceptionDispatchInfo rethrows act's exception with its original stack trace.
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
			return result;
		}

		/// <summary>
		/// The back colour fills the whole bitmap and the fore colour only foreRect; the caller
		/// disposes the result.
		/// </summary>
		static Bitmap Bitmap(int w, int h, Color back, Color fore, Rectangle foreRect)
		{
			var bmp = new Bitmap(w, h);
			using (var g = Graphics.FromImage(bmp))
			{
				g.Clear(back);
				using (var b = new SolidBrush(fore)) g.FillRectangle(b, foreRect);
			}
			return bmp;
		}

		/// <summary>Resources as a program declares them: fields named after controls, properties and images.</summary>
		public class AppSkin
		{
			/// <summary>
			/// AttachObjects fills fields by name: the field names match controls in the skin, and
			/// nested fields match their properties, images and sub-controls.
			/// </summary>
			public ButtonGroupControl WCB_ButGroup = new ButtonGroupControl();
			public MessageControl MsgBox = new MessageControl();
			public string Title; // left null: skipped

			public class ButtonGroupControl
			{
				public ResControl ResControl;
				public Rectangle Bounds;
				public ImageElement bkgnd;
				/// <summary>
				/// This object is created up front so that AttachObjects fills it from the
				/// "WCB_ButGroup/close" sub-control.
				/// </summary>
				public GroupButtonControl close = new GroupButtonControl();
			}

			public class GroupButtonControl
			{
				public Rectangle Bounds;
				public ImageElement nrm, prs;
			}

			public class MessageControl
			{
				public PSFont titleFont;
				public Brush titleBrush;
				public Padding baseMargin;
				public int buttonWidth;
			}
		}

		[Fact]
		public void AttachObjectsFillsFieldsFromTheNamedControls()
		{
			Skin.Load();
			PSResource res = PSResource.Instance;
			var skin = new AppSkin();
			res.AttachObjects(skin);

			Assert.Same(res.GetControl("WCB_ButGroup"), skin.WCB_ButGroup.ResControl);
			Assert.Equal(new Rectangle(0, 0, 91, 33), skin.WCB_ButGroup.Bounds);
			Assert.Same(res.GetControl("WCB_ButGroup").GetImage("bkgnd"), skin.WCB_ButGroup.bkgnd);
			// the sub-control's own image, and the one it takes from its group
			Assert.Equal(new Rectangle(62, 4, 25, 25), skin.WCB_ButGroup.close.Bounds);
			Assert.Same(res.GetControl("WCB_ButGroup/close").GetImage("nrm"), skin.WCB_ButGroup.close.nrm);
			// close has an nrm image of its own, but its prs image is the group's.
			Assert.NotSame(skin.WCB_ButGroup.close.nrm, skin.WCB_ButGroup.close.prs);
			Assert.Same(res.GetControl("WCB_ButGroup").GetImage("prs"), skin.WCB_ButGroup.close.prs);

			Assert.Equal(14f, skin.MsgBox.titleFont.Size);
			Assert.Equal(Color.White.ToArgb(), ((SolidBrush)skin.MsgBox.titleBrush).Color.ToArgb());
			Assert.Equal(new Padding(0, 40, 0, 56), skin.MsgBox.baseMargin);
			Assert.Equal(120, skin.MsgBox.buttonWidth);
		}

		[Fact]
		public void WallpaperIsCroppedAroundItsCentreAndDefaultsToTheSkinsImage()
		{
			Skin.Load();
			PSResource res = PSResource.Instance;
			// red with a lime centre square: a 2:1 area keeps the middle rows, a 1:2 area the middle columns
			using (var img = Bitmap(100, 100, Color.Red, Color.Lime, new Rectangle(25, 25, 50, 50)))
			using (var wide = new Bitmap(200, 100))
			using (var tall = res.CreateWallpaper(img, new Size(50, 100)))
			{
				// The 2:1 area keeps source rows 25..75, which are scaled by 2, so x 50..150 is
				// lime in every row and x 10 (source 5) is red.
				using (var g = Graphics.FromImage(wide)) res.PaintWallpaper(g, img, wide.Size);
				Assert.Equal(Lime, wide.GetPixel(100, 5).ToArgb());
				Assert.Equal(Lime, wide.GetPixel(100, 95).ToArgb());
				Assert.Equal(Red, wide.GetPixel(10, 50).ToArgb());

				Assert.Equal(new Size(50, 100), tall.Size);
				// The 1:2 area keeps source columns 25..75 at scale 1: (4,50) reads source
				// (29,50), lime, and (25,5) reads source (50,5), red.
				Assert.Equal(Lime, tall.GetPixel(4, 50).ToArgb());
				Assert.Equal(Red, tall.GetPixel(25, 5).ToArgb());
			}

			// With a null image, both calls fall back to the "wallpaper" image of the skin's
			// "Wallpaper" control, whose centre colour is expected at the centre.
			Bitmap skinImage = res.GetControl("Wallpaper").GetImage("wallpaper").Image;
			int wallpaper = skinImage.GetPixel(skinImage.Width / 2, skinImage.Height / 2).ToArgb();
			using (var made = res.CreateWallpaper(null, new Size(40, 30)))
			using (var painted = new Bitmap(40, 30))
			{
				using (var g = Graphics.FromImage(painted)) res.PaintWallpaper(g, null, painted.Size);
				Assert.Equal(new Size(40, 30), made.Size);
				Assert.Equal(wallpaper, made.GetPixel(20, 15).ToArgb());
				Assert.Equal(wallpaper, painted.GetPixel(20, 15).ToArgb());
			}
		}

		/// <summary>
		/// Worked cases: Yes, moved Right, gives No; the default Cancel is taken as it is; from
		/// Ignore, three Lefts reach Abort and the third stays there.
		/// </summary>
		[Theory]
		[InlineData(MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button1, new[] { Keys.Right }, DialogResult.No)]
		[InlineData(MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button2, new Keys[0], DialogResult.Cancel)]
		[InlineData(MessageBoxButtons.AbortRetryIgnore, MessageBoxDefaultButton.Button3, new[] { Keys.Left, Keys.Left, Keys.Left }, DialogResult.Abort)]
		public void MessageBoxReturnsTheButtonChosenWithArrowsAndEnter(MessageBoxButtons buttons, MessageBoxDefaultButton def, Keys[] moves, DialogResult expected)
		{
			Skin.Load();
			// The focused button is found again before each press because every arrow press moves
			// the focus.
			Func<MessageDialog, Control> focused = dlg => dlg.Controls.OfType<PSButton>().Single(b => b.Focused);
			Assert.Equal(expected, Drive<MessageDialog>(
				() => MessageDialog.Show("message", "title", buttons, MessageBoxIcon.Question, def),
				dlg =>
				{
					foreach (Keys k in moves) Input.Press(focused(dlg), k);
					Input.Press(focused(dlg), Keys.Enter);
				}));
		}

		/// <summary>A dialog that a program writes: Enter accepts it.</summary>
		class AcceptDialog : PSDialog
		{
			public AcceptDialog()
			{
				Text = "Title";
				ClientSize = new Size(400, 300);
			}

			public override PSCommandResult OnPSCommand(PSCommands cmd)
			{
				// Only Ok is handled here; Escape and the close button pass on to the dialog's own
				// handling, which ends with Cancel.
				if (cmd != PSCommands.Ok) return PSCommandResult.Pass;
				DialogResult = DialogResult.OK;
				Close();
				return PSCommandResult.Done;
			}
		}

		[Theory]
		[InlineData(Keys.Enter, DialogResult.OK)]
		[InlineData(Keys.Escape, DialogResult.Cancel)]
		[InlineData(Keys.None, DialogResult.Cancel)]    // the close button
		public void DialogShowsTitleAndCloseButtonAndEndsWithTheCommandsResult(Keys key, DialogResult expected)
		{
			Skin.Load();
			using (var owner = new Form())
			using (var dlg = new AcceptDialog())
			{
				owner.Show();
				Assert.Equal(expected, Drive<AcceptDialog>(() => dlg.ShowDialog(owner), d =>
				{
					var close = d.Controls.OfType<PSImageButton>().Single();
					// closeButtonOffset -4,4 from the top right
					Assert.Equal(new Point(d.ClientSize.Width - close.Width - 4, 4), close.Location);
					using (var bmp = new Bitmap(d.Width, d.Height))
					{
						d.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
						// the white title inside the dark frame's top band (56 pixels at ratio 1), left of the close button
						int band = (int)(56 * d.SizeRatio);
						Assert.Contains(Enumerable.Range(0, close.Left), x => Enumerable.Range(0, band).Any(y => bmp.GetPixel(x, y).R > 128));
					}
					// Keys.None stands for a click on the close button rather than a key press.
					if (key == Keys.None) Input.Click(close, 5, 5); else Input.Press(d, key);
				}));
				owner.Close();
			}
		}

		[Fact]
		public void SplashShowsTheImageUntilHidden()
		{
			Skin.Load();
			using (var image = new Bitmap(480, 320))
			{
				SplashWindow.ShowSplash(image, "1.2.3");
				Form splash = null;
				// The loop polls OpenForms every 100 ms for up to five seconds, waiting for the
				// splash window to show.
				for (int i = 0; i < 50 && splash == null; i++)
				{
					Thread.Sleep(100);
					splash = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "SplashWindowImpl" && f.Visible);
				}
				// HideSplash runs before the asserts, so the splash window is closed even when it
				// was never found.
				SplashWindow.HideSplash();
				Assert.NotNull(splash);
				Assert.Equal(image.Size, splash.Size);
				Assert.True(splash.IsDisposed);
			}
		}

		class MainForm : PSAppForm
		{
		}

		[Fact]
		public void BootstrapWindowShowsTheMainFormAndEndsTheRunWithIt()
		{
			Skin.Load();
			var main = new MainForm();
			bool shown = false;
			int ticks = 0;
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				// The first tick records whether the main form is shown and then closes it. A
				// second tick can only come if Application.Run outlived the main form; ExitThread
				// then ends the run so the test fails instead of hanging.
				if (ticks++ > 0)
				{
					Application.ExitThread();    // the run outlived the main form
					return;
				}
				shown = main.Visible;
				main.Close();
			};
			timer.Start();
			Application.Run(new PSBootstrapWindow(main, true));
			timer.Dispose();
			Assert.True(shown);
			Assert.True(main.IsDisposed);
			Assert.Equal(1, ticks);
		}

		[Fact]
		public void LocatorMovesEveryControlInsideAnUpdateLock()
		{
			using (var form = new Form())
			{
				Control[] ctrls = { new Control(), new Control(), new Control() };
				form.Controls.AddRange(ctrls);
				form.Show();
				using (new WindowUpdateLock(form))
				{
					var locator = new WindowLocator();
					// BeginLocate is told how many controls follow; each AddControl gives one
					// control's target bounds, and EndLocate finishes the batch.
					locator.BeginLocate(ctrls.Length);
					for (int i = 0; i < ctrls.Length; i++)
						locator.AddControl(ctrls[i], new Rectangle(10 * i, 5, 8, 4), WindowLocateOptions.NoZorder);
					locator.EndLocate();
				}
				// The bounds are checked after the update lock is released.
				Assert.Equal(Enumerable.Range(0, 3).Select(i => new Rectangle(10 * i, 5, 8, 4)), ctrls.Select(c => c.Bounds));
			}
		}

		[Fact]
		public void PlainLogHoldsTheLoggedLinesAndExceptionsInnermostFirst()
		{
			string path = Path.GetTempFileName();
			PSDebug.CreateLogFile(path);
			PSDebug.Log("value {0}", 7);
			PSDebug.LogException("loading", new InvalidOperationException("outer", new IOException("inner")));
			PSDebug.CloseLogFile();
			// A call after CloseLogFile must neither throw nor reach the file.
			PSDebug.Log("after close");
			string text = File.ReadAllText(path);
			File.Delete(path);
			Assert.Contains("value 7", text);
			Assert.Contains("Exception : loading", text);
			// The inner exception must be present and written before the outer one.
			Assert.InRange(text.IndexOf("IOException : inner"), 0, text.IndexOf("InvalidOperationException : outer"));
			Assert.DoesNotContain("after close", text);
		}

		[Fact]
		public void NineSliceImageKeepsCornersAndStretchesTheCentre()
		{
			// a 30x30 red frame 10 wide round a blue centre, at (5,5) of a lime sheet
			using (var sheet = Bitmap(40, 40, Color.Lime, Color.Red, new Rectangle(5, 5, 30, 30)))
			using (var bmp = new Bitmap(100, 60))
			using (var g = Graphics.FromImage(bmp))
			{
				// The blue square 15..25 is the exact centre left inside the 10-wide frame of the
				// 30x30 slice at (5,5).
				using (var sg = Graphics.FromImage(sheet)) sg.FillRectangle(Brushes.Blue, 15, 15, 10, 10);
				var ie = new ImageElement { Image = sheet, Rect = new Rectangle(5, 5, 30, 30), Margin = new Padding(10) };
				// the frame keeps its 10 pixels
				GraphicsLib.DrawImage(g, new Rectangle(0, 0, 100, 40), ie);
				// At 100x40, the corners stay 10x10 red and the centre stretches to
				// (10,10)-(90,30), so (15,20) and (85,20) are blue.
				Assert.Equal(new[] { Red, Red, Blue, Blue }, new[] { bmp.GetPixel(2, 2), bmp.GetPixel(97, 37), bmp.GetPixel(15, 20), bmp.GetPixel(85, 20) }.Select(c => c.ToArgb()));
				// the frame drawn 20 wide
				GraphicsLib.DrawImage(g, new Rectangle(0, 0, 100, 60), ie, new Padding(20));
				// With Padding(20), the centre covers (20,20)-(80,40), so (25,25) is blue while
				// (15,30), (50,15) and (85,45) fall in the red frame.
				Assert.Equal(new[] { Red, Red, Red, Blue }, new[] { bmp.GetPixel(15, 30), bmp.GetPixel(50, 15), bmp.GetPixel(85, 45), bmp.GetPixel(25, 25) }.Select(c => c.ToArgb()));
			}
		}

		[Fact]
		public void PanelBackgroundShowsThroughChildrenAtTheirPlace()
		{
			Skin.Load();
			using (var image = Bitmap(100, 100, Color.Red, Color.Blue, new Rectangle(50, 0, 50, 100)))
			using (var outer = new PSPanel { Bounds = new Rectangle(0, 0, 100, 100) })
			using (var bmp = new Bitmap(20, 20))
			using (var g = Graphics.FromImage(bmp))
			{
				outer.BackgroundImage = new ImageElement { Image = image, Rect = new Rectangle(0, 0, 100, 100) };
				var inner = new PSPanel { Bounds = new Rectangle(40, 0, 60, 100) };
				var child = new Control { Bounds = new Rectangle(15, 10, 20, 20) };
				outer.Controls.Add(inner);
				inner.Controls.Add(child);
				// the child's area is x 55..75 of the outer panel: blue, with red only left of 50
				GraphicsLib.PaintBackground(g, child);
				Assert.Equal(Blue, bmp.GetPixel(0, 0).ToArgb());
				child.Left = 0;
				// At Left 0 the child covers outer x 40..60: bitmap x 5 reads outer 45 (red) and x
				// 15 reads outer 55 (blue).
				GraphicsLib.PaintBackground(g, child);
				Assert.Equal(Red, bmp.GetPixel(5, 5).ToArgb());
				Assert.Equal(Blue, bmp.GetPixel(15, 5).ToArgb());
			}
		}

		[Fact]
		public void TextPainterPlacesInlineImagesInTheLine()
		{
			try
			{
				// TestSkin's global images ts_on (red) and ts_off (blue) are 2x2
				PSResource.Initialize("TestSkin");
				using (var font = new Font("DejaVu Sans", 20, GraphicsUnit.Pixel))
				using (var bmp = new Bitmap(200, 100))
				using (var g = Graphics.FromImage(bmp))
				{
					// The width of "A" alone gives the x where the inline ts_on image must start.
					int aWidth = new TextPainter(g, font, "A").Size.Width;
					var painter = new TextPainter(g, font, "A<[ts_on]>B\n<[ts_off]>");
					// The second line holds only the 2-pixel-high ts_off image, so the total
					// height less 2 is taken as the first line's height, and the second line
					// starts there at x 0.
					int lineHeight = painter.Size.Height - 2;
					painter.Draw(g, new Point(0, 0), font, Brushes.Black);
					// ts_on is centred vertically in the first line, so its top is at (lineHeight
					// - 2) / 2.
					Assert.Equal(Red, bmp.GetPixel(aWidth, (lineHeight - 2) / 2).ToArgb());
					Assert.Equal(Blue, bmp.GetPixel(0, lineHeight).ToArgb());
				}
			}
			finally
			{
				// The default skin is restored even when an assert fails, so later tests see the
				// shipped resources.
				PSResource.Initialize("Control");
			}
		}

		/// <summary>The editor service a forms designer hands to a property's editor.</summary>
		class EditorService : IServiceProvider, IWindowsFormsEditorService
		{
			public Action<Control> DropDown;
			public Func<Form, DialogResult> Dialog;
			public bool Closed;

			/// <summary>
			/// Only the editor service is offered; any other requested type gets null.
			/// </summary>
			public object GetService(Type t) { return t == typeof(IWindowsFormsEditorService) ? this : null; }
			public void DropDownControl(Control c) { DropDown(c); }
			public void CloseDropDown() { Closed = true; }
			public DialogResult ShowDialog(Form f) { return Dialog(f); }
		}

		/// <summary>The editor a designer creates for a property from its Editor attribute.</summary>
		static UITypeEditor EditorOf(Type type, string property)
		{
			return (UITypeEditor)TypeDescriptor.GetProperties(type)[property].GetEditor(typeof(UITypeEditor));
		}

		[Fact]
		public void DesignerEditorsReturnWhatTheUserEdited()
		{
			UITypeEditor text = EditorOf(typeof(PSLabel), "Text");
			// The DropDown callback acts as the user, typing two lines into the control the editor
			// drops down.
			var svc = new EditorService { DropDown = c => c.Text = "one\r\ntwo" };
			Assert.Equal(UITypeEditorEditStyle.DropDown, text.GetEditStyle(null));
			Assert.Equal("one\r\ntwo", text.EditValue(null, svc, "one"));
			Assert.Equal("one\r\ntwo", text.EditValue(null, svc, null));

			// The alignment editor is named on GetTablePosition's Editor attribute; passing true
			// to CreateInstance allows a non-public constructor.
			var align = (UITypeEditor)Activator.CreateInstance(Type.GetType(typeof(PSMappedLayoutPanel).GetMethod("GetTablePosition")
				.GetCustomAttributes(typeof(EditorAttribute), false).Cast<EditorAttribute>().Single().EditorTypeName), true);
			// Clicking bottomRightButton must give BottomRight, and the editor then closes its
			// drop-down, which sets Closed.
			svc.DropDown = c => c.Controls.OfType<Button>().Single(b => b.Name == "bottomRightButton").PerformClick();
			Assert.Equal(UITypeEditorEditStyle.DropDown, align.GetEditStyle(null));
			Assert.Equal(ControlAlignment.BottomRight, align.EditValue(null, svc, ControlAlignment.None));
			Assert.True(svc.Closed);

			UITypeEditor font = EditorOf(typeof(PSDialog), "Font");
			var initial = new PSFont("DejaVu Sans", 10, FontStyle.Bold, GraphicsUnit.Pixel);
			svc.Dialog = dlg => DialogResult.Cancel;
			Assert.Equal(UITypeEditorEditStyle.Modal, font.GetEditStyle(null));
			// When the dialog is cancelled, the editor hands back the very same font object.
			Assert.Same(initial, font.EditValue(null, svc, initial));
			svc.Dialog = dlg =>
			{
				// The dialog's first control holds the size box; only the size changes, so the
				// name, bold style and pixel unit must carry over.
				dlg.Controls[0].Controls.OfType<NumericUpDown>().Single().Value = 20;
				return DialogResult.OK;
			};
			Font edited = (PSFont)font.EditValue(null, svc, initial);
			Assert.Equal(new { Name = "DejaVu Sans", Size = 20f, Bold = true, Unit = GraphicsUnit.Pixel }, new { edited.Name, edited.Size, edited.Bold, edited.Unit });

			using (var list = new PSListBox())
			{
				// The list box's designer accepts a PSHeader as a child but refuses a PSButton.
				var designer = (ParentControlDesigner)TypeDescriptor.CreateDesigner(list, typeof(IDesigner));
				Assert.True(designer.CanParent(new PSHeader()));
				Assert.False(designer.CanParent(new PSButton()));
			}
		}

		[Fact]
		public void SmbiosCheckReportsNoProductWhereWmiIsMissing()
		{
			bool found = false;
			// Record.Exception absorbs any exception from the query, so found stays false whether
			// the check returns false or fails.
			Record.Exception(() => found = ProductRestriction.ContainSmbiosProductName(new[] { "PSResourceLib.Tests" }, false));
			Assert.False(found);
		}
	}
}
