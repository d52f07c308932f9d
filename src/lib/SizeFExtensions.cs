namespace daldenia.PSResourceLib.lib
{
  using System;
  using System.Drawing;

  public static class SizeFExtensions
  {
    /// <summary>
    /// Rounds both sides up so the result never clips the measured area; (10.1, 3.2) gives (11, 4).
    /// </summary>
    public static Size Ceiling(this SizeF sz)
    {
      return new Size(
        (int)Math.Ceiling(sz.Width),
        (int)Math.Ceiling(sz.Height));
    }

    /// <summary>
    /// Width is rounded to nearest but Height is still rounded up; e.g. (10.4, 3.2) gives (10, 4).
    /// </summary>
    public static Size Round(this SizeF sz)
    {
      return new Size(
        (int)Math.Round(sz.Width),
        (int)Math.Ceiling(sz.Height));
    }
  }
}
