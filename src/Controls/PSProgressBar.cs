/*
 * Progress bar drawn from skin images: the resource supplies a background image, a value image and
 * a margin. Painting clips the value image to the filled fraction of the bar. Value is kept within
 * Minimum and Maximum by its setter. Changing Value raises ProgressChanged and repaints, and
 * changing either bound re-clamps Value.
 */
namespace daldenia.PSResourceLib.Controls
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;

  [DefaultProperty("Value")]
  [DefaultEvent("ProgressChanged")]
  public class PSProgressBar :
    PSControl
  {
    private int minValue_ = 0;
    [DefaultValue(0)]
    public int Minimum
    {
      get
      {
        return minValue_;
      }
      set
      {
        if (value != minValue_)
        {
          if (value > Maximum)
          {
            // A Minimum above the current Maximum is rejected. To move a 0–100 range to 200–300,
            // set Maximum first.
            throw new ArgumentException();
          }
          minValue_ = value;
          // Assigning Value to itself runs its setter. The setter clamps Value into the new range
          // and raises ProgressChanged only if the value moved.
          Value = Value;
          drawValue_ = Value;
        }
      }
    }

    private int maxValue_ = 100;
    [DefaultValue(100)]
    public int Maximum
    {
      get
      {
        return maxValue_;
      }
      set
      {
        if (value != maxValue_)
        {
          if (value < Minimum)
          {
            // This mirrors Minimum: a Maximum below the current Minimum throws, and a valid change
            // re-clamps Value.
            throw new ArgumentException();
          }
          maxValue_ = value;
          Value = Value;
          drawValue_ = Value;
        }
      }
    }

    private int curValue_;
    [DefaultValue(0)]
    public int Value
    {
      get
      {
        return curValue_;
      }
      set
      {
        // Out-of-range input is clamped, not rejected. With a range of 0–100, 150 becomes 100 and
        // -5 becomes 0. An unchanged result raises no event and does not repaint.
        value = Math.Max(Minimum, Math.Min(value, Maximum));
        if (value != curValue_)
        {
          curValue_ = value;
          if (progressChanged_ != null)
          {
            progressChanged_(this, EventArgs.Empty);
          }
          Refresh();
        }
      }
    }

    private int step_ = 1;
    [DefaultValue(1)]
    public int Step
    {
      get
      {
        return step_;
      }
      set
      {
        // Step must be at least 1. PerformStep adds it through Value, so repeated steps stop at
        // Maximum.
        if (value < 1)
        {
          throw new ArgumentException();
        }
        if (step_ != value)
        {
          step_ = value;
        }
      }
    }

    private int drawValue_;
    private ImageElement valueImage_;
    private ImageElement bkgndImage_;
    private Padding valueMargin_;
    private EventHandler progressChanged_;

    public event EventHandler ProgressChanged
    {
      add { progressChanged_ += value; }
      remove { progressChanged_ -= value; }
    }

    public PSProgressBar()
    {
      DefaultResourceName = "ProgressBar";

      SetStyle(ControlStyles.Selectable, false);
    }

    protected override void ResourceChanged(ResControl rc)
    {
      // The "bkgnd" and "value" images and the "valueMargin" margin are re-read on each resource
      // change. Painting uses these cached copies.
      bkgndImage_ = rc.GetImage("bkgnd");
      valueImage_ = rc.GetImage("value");
      valueMargin_ = rc.Props.GetMargin("valueMargin");
    }

    public void Increment(int value)
    {
      Value += value;
    }

    public void PerformStep()
    {
      Value += Step;
    }

    protected override void OnPaintFullImage(Graphics g, Rectangle rec)
    {
      GraphicsLib.DrawImage(g, rec, bkgndImage_);
      // An empty range, where Maximum equals Minimum, draws only the background. This also keeps
      // the width calculation from dividing by zero.
      if (Maximum > Minimum)
      {
        var valueRec = GraphicsLib.AddMargin(rec, valueMargin_);
        var filledRec = valueRec;
        // Width is scaled by the fraction done; width 200, Min 0, Max 100, Value 25 gives 50.
        // The product is taken in long so that large ranges do not overflow.
        filledRec.Width = (int)((long)filledRec.Width * (Value - Minimum) / (Maximum - Minimum));
        if (filledRec.Width > 0)
        {
          // The value image is laid out over the whole value area and then clipped to the filled
          // part, so it is cut off rather than stretched.
          using (new GraphicsLib.ClipRegionHolder(g, filledRec))
          {
            GraphicsLib.DrawImage(g, valueRec, valueImage_);
          }
        }
      }
    }
  }
}
