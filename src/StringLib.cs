/*
 * Parses the comma-separated text values of resource properties into bool, Size, Point, Rectangle
 * and Padding, with every number going through ParseInt. Malformed text ends in an
 * ArgumentException, whether from a wrong part count, an unreadable number or an unknown bool
 * word.
 */
namespace daldenia.PSResourceLib
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  public static class StringLib
  {
    public static bool ParseBool(string v)
    {
      // Only the exact lowercase words are accepted; "True" or "1" throws.
      if (v == "true")
      {
        return true;
      }
      else if (v == "false")
      {
        return false;
      }
      throw new ArgumentException();
    }

    public static Size ParseSize(string v)
    {
      // Parts are not trimmed, but int.Parse accepts surrounding spaces, so "10, 20" parses. A hex
      // part with a leading space does not.
      var vs = v.Split(',');
      if (vs.Length != 2)
      {
        throw new ArgumentException();
      }
      return new Size
      {
        Width = ParseInt(vs[0]),
        Height = ParseInt(vs[1]),
      };
    }

    public static Point ParsePoint(string v)
    {
      var vs = v.Split(',');
      if (vs.Length != 2)
      {
        throw new ArgumentException();
      }
      return new Point
      {
        X = ParseInt(vs[0]),
        Y = ParseInt(vs[1]),
      };
    }

    public static Rectangle ParseRect(string v)
    {
      var vs = v.Split(',');
      if (vs.Length != 4)
      {
        throw new ArgumentException();
      }
      return new Rectangle
      {
        X = ParseInt(vs[0]),
        Y = ParseInt(vs[1]),
        Width = ParseInt(vs[2]),
        Height = ParseInt(vs[3]),
      };
    }

    /// <summary>
    /// Order is Left, Top, Right, Bottom, the same as the Padding constructor's.
    /// </summary>
    public static Padding ParseMargin(string v)
    {
      var vs = v.Split(',');
      if (vs.Length != 4)
      {
        throw new ArgumentException();
      }
      return new Padding
      {
        Left = ParseInt(vs[0]),
        Top = ParseInt(vs[1]),
        Right = ParseInt(vs[2]),
        Bottom = ParseInt(vs[3]),
      };
    }

    public static int ParseInt(string s)
    {
      try
      {
        if (s.StartsWith("#"))
        {
          if (s.Length != 7 && s.Length != 9)
          {
            throw new ArgumentException("invalid color int format (must be #AARRGGBB or #RRGGBB)");
          }
          // Both lengths are parsed the same way. A 7-character value has no alpha, so an opaque
          // alpha is ORed in: "#336699" becomes 0xFF336699.
          var v = Convert.ToInt32(s.Substring(1), 16);
          if (s.Length == 7)
          {
            return unchecked((int)0xff000000) | v;
          }
          else
          {
            return v;
          }
        }
        else if (s.StartsWith("0x"))
        {
          // 16進数数値
          return Convert.ToInt32(s.Substring(2), 16);
        }
        else
        {
          return int.Parse(s);
        }
      }
      catch
      {
        // Every failure, including the colour-length message above and a null argument, is
        // rethrown as a bare ArgumentException.
        throw new ArgumentException();
      }
    }
  }
}
