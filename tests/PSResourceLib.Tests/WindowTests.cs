using System;
using System.IO;
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;
using Xunit;

namespace daldenia.PSResourceLib.Tests
{
	public class WindowTests
	{
		class MainForm : PSAppForm
		{
		}

		/// <summary>Delivers a key as the message loop does: PreProcessMessage, then the window procedure.</summary>
		static void Press(Control c, Keys key)
		{
			Message m = Message.Create(c.Handle, 0x0100, (IntPtr)(int)key, IntPtr.Zero);
			if (!c.PreProcessMessage(ref m)) c.WindowTarget.OnMessage(ref m);
			Application.DoEvents();
		}

		[Fact]
		public void AppFormStartsMaximizedTogglesWithF11AndCloses()
		{
			Skin.Load();
			var form = new MainForm();
			form.Show();
			Application.DoEvents();
			Assert.Equal(PSWindowMode.Maximized, form.WindowMode);
			Press(form, Keys.F11);
			Assert.Equal(PSWindowMode.Normal, form.WindowMode);
			Assert.Equal(FormBorderStyle.Sizable, form.FormBorderStyle);
			Press(form, Keys.F11);
			Assert.Equal(PSWindowMode.Maximized, form.WindowMode);
			Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
			form.Close();
			Assert.True(form.IsDisposed);
		}

		[Fact]
		public void PerformLogEnablerLeavesItsLogFile()
		{
			string name = "WindowTests" + Guid.NewGuid().ToString("N");
			using (new PerformLogEnabler(name))
			{
			}
			string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"velromex\PSResourceLib");
			string[] logs = Directory.GetFiles(dir, name + "_*_pfm.txt");
			Assert.Single(logs);
			File.Delete(logs[0]);
		}
	}
}
