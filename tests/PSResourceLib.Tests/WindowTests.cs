/*
 * Exercises the main window through a PSAppForm subclass whose StackedViewManager drives the
 * active view. The tests cover F11 mode switching, a locked command painting its bar button
 * disabled, repaint of a parent-painted control, and the file left by PerformLogEnabler. Keys go
 * in through Input.Press, so PreProcessMessage sees them as in a real message loop.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;
using Xunit;

namespace daldenia.PSResourceLib.Tests
{
	public class WindowTests
	{
		class MainForm : PSAppForm
		{
			public readonly StackedViewManager Views = new StackedViewManager();

			public MainForm()
			{
				// Every ViewChanged from the manager sets the form's active view, so pushing and
				// popping views is what changes Current.
				Views.ViewChanged += SetActiveView;
			}

			public PSView Current
			{
				get { return ActiveView; }
			}
		}

		[Fact]
		public void AppFormStartsMaximizedTogglesWithF11AndCloses()
		{
			Skin.Load();
			var form = new MainForm();
			form.Show();
			Application.DoEvents();
			Assert.Equal(PSWindowMode.Maximized, form.WindowMode);
			Input.Press(form, Keys.F11);
			Assert.Equal(PSWindowMode.Normal, form.WindowMode);
			Assert.Equal(FormBorderStyle.Sizable, form.FormBorderStyle);
			Input.Press(form, Keys.F11);
			Assert.Equal(PSWindowMode.Maximized, form.WindowMode);
			Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
			// Close on a form opened with Show disposes it, which is why no using block wraps this
			// form.
			form.Close();
			Assert.True(form.IsDisposed);
		}

		/// <summary>Back locked while the window is disabled, as under a modal dialog: the view-move bar's back
		/// button (4,4 in the skin) still paints disabled once the window is enabled again.</summary>
		[Fact]
		public void CommandLockedWhileTheWindowIsDisabledKeepsItsBarButtonDisabled()
		{
			Skin.Load();
			using (var form = new MainForm())
			{
				form.Show();
				Control bar = form.Controls.Cast<Control>().Single(c => c.Name == "ViewMoveBox");
				form.Enabled = false;
				form.SetCommandEnable(PSCommands.Back, false);
				form.Enabled = true;
				using (var bmp = new Bitmap(bar.Width, bar.Height))
				{
					bar.DrawToBitmap(bmp, new Rectangle(Point.Empty, bar.Size));
					// Masking with 0xFFFFFF drops the alpha byte, so only the red, green and blue
					// of the pixel are compared.
					Assert.Equal(0x646464, bmp.GetPixel(10, 10).ToArgb() & 0xFFFFFF);
				}
			}
		}

		[Fact]
		public void PoppingTheLastViewLeavesTheFormWithoutAView()
		{
			Skin.Load();
			using (var form = new MainForm())
			{
				form.Show();
				var view = new PSView();
				form.Views.OpenView(view, false);
				Assert.Same(view, form.Current);
				form.Views.PopView();
				// PopView disposes the view, and the manager then reports no view, so the form's
				// active view goes back to null.
				Assert.True(view.IsDisposed);
				Assert.Null(form.Current);
			}
		}

		[Fact]
		public void ParentPaintedControlRepaintsThroughItsParent()
		{
			Skin.Load();
			using (var form = new Form())
			{
				var btn = new PSButton { Bounds = new Rectangle(10, 10, 100, 30), ParentPainting = true };
				form.Controls.Add(btn);
				form.Show();
				Application.DoEvents();
				int invalidated = 0;
				// The handler is hooked only after the first DoEvents, so the paints from showing
				// the form don't count; the button's own Refresh must invalidate the form.
				form.Invalidated += (s, e) => invalidated++;
				btn.Refresh();
				Application.DoEvents();
				Assert.True(invalidated > 0);
			}
		}

		[Fact]
		public void PerformLogEnablerLeavesItsLogFile()
		{
			string name = "WindowTests" + Guid.NewGuid().ToString("N");
			using (new PerformLogEnabler(name))
			{
			}
			string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "velromex", "PSResourceLib");
			// The GUID in the name makes this run's file the only match.
			string[] logs = Directory.GetFiles(dir, name + "_*_pfm.txt");
			Assert.Single(logs);
			File.Delete(logs[0]);
		}
	}
}
