/*
 * Converts a SizeF to an integer Size by rounding each side either up or to the nearest value.
 */
namespace daldenia.PSResourceLib.lib
{
  using System;
  using System.Drawing;

  public static class SizeFExtensions
  {
    public static Size Ceiling(this SizeF sz)
    {
      return new Size(
        (int)Math.Ceiling(sz.Width),
        (int)Math.Ceiling(sz.Height));
    }

    /// <summary>
    /// Rounds both sides to nearest; e.g. (10.4, 3.2) gives (10, 3).
    /// </summary>
    public static Size Round(this SizeF sz)
    {
      // Math.Round rounds midpoints to even, so 2.5 gives 2.
      return new Size(
        (int)Math.Round(sz.Width),
        (int)Math.Round(sz.Height));
    }
  }
}
