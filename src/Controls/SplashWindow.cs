/*
 * Shows a splash image, with a version string drawn over it, on a separate thread so it keeps
 * painting while the main thread starts up. ShowSplash builds the form and starts a thread that
 * pumps its messages every 100 ms. The next Application.Idle, or an explicit HideSplash,
 * interrupts that thread and waits for it to dispose the form. While the thread runs, a second
 * ShowSplash does nothing.
 */
namespace daldenia.PSResourceLib.Controls
{
  using System;
  using System.Drawing;
  using System.Threading;
  using System.Windows.Forms;
  using Drawing;

  public class SplashWindow
  {
    private static SplashWindowImpl wnd_;
    private static Thread splashThread_;

    public static void ShowSplash(Bitmap splashImage)
    {
      ShowSplash(splashImage, null);
    }

    public static void ShowSplash(Bitmap splashImage, string version)
    {
      if (splashThread_ == null)
      {
        // The form is constructed here on the caller's thread, but it is shown and disposed on the
        // splash thread.
        wnd_ = new SplashWindowImpl(splashImage, version);

        splashThread_ = new Thread(new ThreadStart(splashThredProc));
        splashThread_.Start();

        // Idle fires once the main message loop has nothing left to do, which ends the splash as
        // soon as the application is up.
        Application.Idle += Application_Idle;
      }
    }

    public static void HideSplash()
    {
      // 終了
      if (splashThread_ != null)
      {
        Application.Idle -= Application_Idle;

        // Interrupt breaks the splash thread out of Thread.Sleep. Join waits until the form is
        // disposed, so when HideSplash returns the window is gone.
        splashThread_.Interrupt();
        splashThread_.Join();
        splashThread_ = null;
      }
    }

    private static void Application_Idle(object sender, EventArgs e)
    {
      HideSplash();
    }

    private static void splashThredProc()
    {
      wnd_.Show();
      wnd_.TopMost = true;
      wnd_.Refresh();

      try
      {
        while (true)
        {
          // The thread runs no message loop of its own, so DoEvents is pumped every 100 ms to keep
          // the window responsive and painted.
          Application.DoEvents();
          Thread.Sleep(100);
        }
      }
      catch (ThreadInterruptedException)
      {
      }
      // This line is reached only through ThreadInterruptedException, since the loop has no other
      // exit.
      wnd_.Dispose();
    }

    private class SplashWindowImpl : Form
    {
      private Bitmap splashImage_;
      private string version_;
      private PSFont versionFont_;
      private Brush versionBrush_;

      /// <summary>
      /// コンストラクタ
      /// </summary>
      public SplashWindowImpl(Bitmap splashImage, string version)
      {
        splashImage_ = splashImage;

        // プロパティを設定
        Enabled = false;
        FormBorderStyle = FormBorderStyle.None;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterScreen;
        Size = splashImage_.Size;
        SetStyle(ControlStyles.AllPaintingInWmPaint, true);

        // A null version falls back to "ver." plus the product version. An empty string suppresses
        // the text in OnPaint.
        version_ = version ?? "ver." + Application.ProductVersion;
        versionFont_ = new PSFont(SpecialFontType.SubMessage, 14.0f);
        versionBrush_ = new SolidBrush(Color.FromArgb(76, 137, 253));
      }

      protected override void OnFormClosing(FormClosingEventArgs e)
      {
        // Closing is always cancelled, so the window ends only when the splash thread disposes it.
        e.Cancel = true;

        base.OnFormClosing(e);
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          if (versionFont_ != null)
          {
            versionFont_.Dispose();
            versionFont_ = null;
          }

          if (versionBrush_ != null)
          {
            versionBrush_.Dispose();
            versionBrush_ = null;
          }
        }
        base.Dispose(disposing);
      }

      protected override void OnPaint(PaintEventArgs e)
      {
        var g = e.Graphics;

        // 画像の描画　
        g.DrawImage(splashImage_, ClientRectangle,
          new Rectangle(0, 0, splashImage_.Width, splashImage_.Height), GraphicsUnit.Pixel);

        if (!string.IsNullOrEmpty(version_))
        {
          g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

          // The text box uses fixed pixel coordinates in the window. They are not scaled to the
          // image size.
          g.DrawString(version_, versionFont_, versionBrush_, new Rectangle(416, 277, 62, 24),
            GraphicsLib.StringFormats.MiddleRight);
        }
      }
    }
  }
}
