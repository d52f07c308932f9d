/*
 * Numeric spin box drawn from skin images, with an up button above the value box and a down button
 * below it. clipValue snaps Value to a grid of Step counted from MinValue, then clamps it to
 * MinValue..MaxValue; each setter that changes the range or Step re-applies this. Input comes from
 * mouse clicks, the wheel, the numeric-keypad plus and minus keys, and IPSCommandReceiver
 * commands. Enter, or a click on the value, toggles an edit mode in which up/down commands step
 * Value and the wheel and buttons are ignored. A button press steps once, then repeats on a timer
 * until mouse capture changes.
 */
namespace daldenia.PSResourceLib.Controls
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using System.Linq;
  using Drawing;

  [DefaultEvent("ValueChanged")]
  public class PSSpinBox :
    PSControl, IPSCommandReceiver
  {
    private decimal minValue_;
    private decimal maxValue_;
    private decimal value_;
    private int digit_;

    private ImageElement[] bkgndImgs_;
    private ImageElement[] upButtonImgs_;
    private ImageElement[] downButtonImgs_;
    private Padding boxMargin_;
    private Padding innerMargin_;
    private Brush[] textBrushes_;

    /// <summary>
    /// The button hit rectangles are set only by updateLayout during painting. Before the first
    /// paint they are empty, so hit tests find no button.
    /// </summary>
    private Rectangle upRec_;
    private Rectangle downRec_;
    /// <summary>
    /// Hover and press state of the two buttons. A Press state lasts from mouse down to mouse up,
    /// and while it holds, OnMouseMove and OnMouseLeave make no hover changes.
    /// </summary>
    private ButtonState buttonState_;

    /// <summary>
    /// In edit mode the arrow commands change Value, and the background and text are drawn with
    /// their edit image and brush.
    /// </summary>
    private bool editMode_;
    /// <summary>
    /// Auto-repeat timer. A new one is created for each button press, and it is disposed when mouse
    /// capture changes.
    /// </summary>
    private Timer upDownTimer_;

    private EventHandler valueChanged_;
    private IContainer components;

    private enum ButtonState
    {
      None,
      UpHilite,
      UpPress,
      DownHilite,
      DownPress,
    }

    private enum EditElement
    {
      None,
      Value,
      UpButton,
      DownButton,
    }

    public PSSpinBox()
    {
      DefaultResourceName = "SpinBox";

      SetControlOption(PSControlOption.NeedHilite, true);

      InitializeComponent();
    }

    protected override void ResourceChanged(ResControl rc)
    {
      // These arrays are indexed by state in OnPaintFullImage. Background images: 0 normal, 1
      // hilite, 2 focus, 3 edit, 4 disabled. Button images: 0 normal, 1 hilite, 2 pressed, 3
      // disabled. Text brushes: 0 normal, 1 focus, 2 edit, 3 disabled.
      bkgndImgs_ = rc.GetImages("bkgnd_nrm", "bkgnd_hil", "bkgnd_focus", "bkgnd_edit", "bkgnd_dis");
      upButtonImgs_ = rc.GetImages("up_nrm", "up_hil", "up_prs", "up_dis");
      downButtonImgs_ = rc.GetImages("down_nrm", "down_hil", "down_prs", "down_dis");
      textBrushes_ = rc.Props.GetBrushArray(
        "textBrush_nrm", "textBrush_focus", "textBrush_editVal", "textBrush_dis");
      innerMargin_ = rc.Props.GetMargin("innerMargin");
      // The box is inset at the top and bottom by the button image heights, leaving strips for the
      // up button above it and the down button below.
      boxMargin_ = new Padding()
      {
        Left = 0,
        Right = 0,
        Top = upButtonImgs_[0].Rect.Height,
        Bottom = downButtonImgs_[0].Rect.Height,
      };
    }

    [DefaultValue(0)]
    public decimal MinValue
    {
      get
      {
        return minValue_;
      }
      set
      {
        if (minValue_ != value)
        {
          minValue_ = value;
          // Raising MinValue past MaxValue pulls MaxValue along instead of throwing. For example,
          // range 0–10 with Value 5 and MinValue set to 20 becomes 20–20, and Value becomes 20.
          if (maxValue_ < minValue_)
          {
            maxValue_ = minValue_;
          }
          // If Value is already in range, no event fires. A repaint is still needed because the
          // disabled look of each button depends on Value equalling MinValue or MaxValue.
          decimal newValue = Math.Max(MinValue, Math.Min(Value, MaxValue));
          if (newValue != Value)
          {
            Value = newValue;
          }
          else
          {
            Refresh();
          }
        }
      }
    }

    [DefaultValue(0)]
    public decimal MaxValue
    {
      get
      {
        return maxValue_;
      }
      set
      {
        if (maxValue_ != value)
        {
          maxValue_ = value;
          if (minValue_ > maxValue_)
          {
            // This mirrors MinValue: lowering MaxValue below MinValue pulls MinValue down with it.
            minValue_ = maxValue_;
          }
          decimal newValue = Math.Max(MinValue, Math.Min(Value, MaxValue));
          if (newValue != Value)
          {
            Value = newValue;
          }
          else
          {
            Refresh();
          }
        }
      }
    }

    [DefaultValue(0)]
    public decimal Value
    {
      get
      {
        return value_;
      }
      set
      {
        // Every assignment goes through clipValue. So Value += Step at MaxValue changes nothing
        // and raises no event.
        decimal newValue = clipValue(value);
        if (newValue != Value)
        {
          value_ = newValue;
          if (valueChanged_ != null)
          {
            valueChanged_(this, EventArgs.Empty);
          }
          Refresh();
        }
      }
    }

    private decimal step_ = new decimal(1);
    [DefaultValue(1)]
    public decimal Step
    {
      get
      {
        return step_;
      }
      set
      {
        // Zero is rejected because clipValue divides by Step.
        if (value == new decimal(0.0))
        {
          throw new ArgumentException();
        }
        step_ = value;
        // Changing Step re-snaps Value to the new grid. With MinValue 0 and Value 7, setting Step
        // to 5 makes Value 5.
        decimal newValue = clipValue(Value);
        if (newValue != Value)
        {
          Value = newValue;
        }
      }
    }

    private decimal clipValue(decimal v)
    {
      // The cast to long truncates toward zero, so Value snaps down onto the grid. With MinValue 1
      // and Step 0.5, an input of 2.7 gives (2.7-1)/0.5 = 3.4, truncated to 3, so the result is 1
      // + 0.5*3 = 2.5.
      v = MinValue + Step * (long)((v - MinValue) / Step);
      return Math.Max(MinValue, Math.Min(v, MaxValue));
    }

    [DefaultValue(0)]
    public int Digit
    {
      get
      {
        return digit_;
      }
      set
      {
        if (digit_ != value)
        {
          // Digit only sets how many decimals painting shows through the "F" format. It does not
          // round Value.
          digit_ = value;
          Refresh();
        }
      }
    }

    private string valuePrefix_;
    [DefaultValue(null)]
    public string ValuePrefix
    {
      get
      {
        return valuePrefix_;
      }
      set
      {
        valuePrefix_ = value;
        Refresh();
      }
    }

    private string valuePostfix_;
    [DefaultValue(null)]
    public string ValuePostfix
    {
      get
      {
        return valuePostfix_;
      }
      set
      {
        valuePostfix_ = value;
        Refresh();
      }
    }

    private ContentAlignment textAlign_ = ContentAlignment.MiddleLeft;
    [DefaultValue(ContentAlignment.MiddleLeft)]
    public ContentAlignment TextAlign
    {
      get
      {
        return textAlign_;
      }
      set
      {
        if (textAlign_ != value)
        {
          textAlign_ = value;
          Refresh();
        }
      }
    }

    public event EventHandler ValueChanged
    {
      add { valueChanged_ += value; }
      remove { valueChanged_ -= value; }
    }

    PSCommandResult IPSCommandReceiver.OnPSCommand(PSCommandEventArgs e)
    {
      var cmd = e.Command;

      if (cmd == PSCommands.Enter)
      {
        // エンターで編集モードと更新モードを切り替え
        
        if (editMode_)
        {
          leaveEditMode();
        }
        else
        {
          enterEditMode();
        }
      }

      // Only in edit mode do commands change Value. Outside edit mode, every command except the
      // Enter toggle passes through unhandled.
      if (editMode_)
      {
        if (cmd == PSCommands.Cancel)
        {
          // Cancel
          leaveEditMode();
        }
        switch (cmd)
        {
          case PSCommands.MoveUp:
            Value += Step;
            return PSCommandResult.Handled;

          case PSCommands.MoveDown:
            Value -= Step;
            return PSCommandResult.Handled;

          case PSCommands.MoveLeft:
          case PSCommands.MoveRight:
            // 左右は必ずハンドルする
            return PSCommandResult.Handled;
        }
      }

      // Commands not consumed above, including Enter and Cancel, return NotHandled.
      return PSCommandResult.NotHandled;
    }

    private void enterEditMode()
    {
      // Both mode methods repaint only on a real change, since the background and text brush
      // depend on the mode.
      if (!editMode_)
      {
        editMode_ = true;
        Refresh();
      }
    }

    private void leaveEditMode()
    {
      if (editMode_)
      {
        editMode_ = false;
        Refresh();
      }
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      // The numeric-keypad plus and minus keys step Value in either mode, and the base handler
      // still runs afterwards.
      if (e.KeyCode == Keys.Add)
      {
        Value += Step;
      }
      else if (e.KeyCode == Keys.Subtract)
      {
        Value -= Step;
      }

      base.OnKeyDown(e);
    }

    protected override void OnLeave(EventArgs e)
    {
      // Losing focus always ends edit mode.
      if (editMode_)
      {
        leaveEditMode();
      }

      base.OnLeave(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);

      if (e.Button == MouseButtons.Left)
      {
        // Every mouse handler converts the location through ToFreezedPoint before comparing it
        // with upRec_ and downRec_.
        var p = ToFreezedPoint(e.Location);
        var ee = getPointElement(p);

        if (editMode_)
        {
          // エディットモードは、編集中の値以外をクリックかタップした場合はmode解除。
          if (ee != EditElement.Value)
          {
            leaveEditMode();
          }
        }
        else
        {
          // 通常モード
          switch (ee)
          {
            case EditElement.UpButton:
              // 上ボタンプレス(刻み分加算) + タイマー起動
              buttonState_ = ButtonState.UpPress;
              Value += Step;
              // The first step happens at once on press; runUpDownTimer only adds the repeats.
              runUpDownTimer(true);
              // Capture routes mouse-up here even if the pointer leaves the control. Releasing
              // capture in OnMouseUp raises OnMouseCaptureChanged, which stops the repeat.
              Capture = true;
              break;

            case EditElement.DownButton:
              // 下ボタンプレス(刻み分減算) + タイマー起動
              buttonState_ = ButtonState.DownPress;
              Value -= Step;
              runUpDownTimer(false);
              Capture = true;
              break;

            case EditElement.Value:
              // エディットモード移行
              enterEditMode();
              break;
          }
        }
      }
    }

    private void runUpDownTimer(bool up)
    {
      // Any earlier timer is disposed first, so only one repeat runs at a time.
      if (upDownTimer_ != null)
      {
        upDownTimer_.Dispose();
      }
      upDownTimer_ = new Timer();
      upDownTimer_.Interval = 500;
      // The lambda captures up, so each timer repeats in one direction only. The check on Interval
      // lets the first tick be told apart from later ones.
      upDownTimer_.Tick += (sender, args) =>
      {
        if (up)
        {
          Value += Step;
        }
        else
        {
          Value -= Step;
        }
        if (upDownTimer_.Interval == 500)
        {
          // 一回目は500ms後、2回目以降は100ms感覚で増減する。
          upDownTimer_.Interval = 100;
        }
      };
      upDownTimer_.Start();
    }

    private EditElement getPointElement(Point p)
    {
      // The buttons are tested before the value area. A point outside all three gives None, which
      // mouse down ignores.
      if (upRec_.Contains(p))
      {
        return EditElement.UpButton;
      }
      else if (downRec_.Contains(p))
      {
        return EditElement.DownButton;
      }
      else
      {
        // The value area is the client rectangle minus the button strips and innerMargin_.
        // OnPaintFullImage derives valueRec from its rectangle in the same way.
        var rec = GraphicsLib.AddMargin(BaseClientRectangle, boxMargin_);
        rec = GraphicsLib.AddMargin(rec, innerMargin_);
        if (rec.Contains(p))
        {
          return EditElement.Value;
        }
        else
        {
          return EditElement.None;
        }
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      // The state from before release decides which button is reset. A press released over its own
      // button becomes hilite; released anywhere else, it becomes None.
      var oldButtonState = buttonState_;

      base.OnMouseUp(e);

      Capture = false;
      if (!editMode_)
      {
        var p = ToFreezedPoint(e.Location);
        if (oldButtonState == ButtonState.DownPress)
        {
          // 下押して離したときの位置へ遷移
          buttonState_ = downRec_.Contains(p) ? ButtonState.DownHilite : ButtonState.None;
          Refresh();
        }
        if (oldButtonState == ButtonState.UpPress)
        {
          // 上押して離したときの位置へ遷移
          buttonState_ = upRec_.Contains(p) ? ButtonState.UpHilite : ButtonState.None;
          Refresh();
        }
      }
    }

    protected override void OnMouseCaptureChanged(EventArgs e)
    {
      // ボタンを押したあとの上下加算の停止。
      if (upDownTimer_ != null)
      {
        upDownTimer_.Dispose();
        upDownTimer_ = null;
      }
      base.OnMouseCaptureChanged(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      // A press survives the pointer leaving the control, so the pressed look and the repeat
      // continue while captured. Only hover states are cleared here.
      if (buttonState_ != ButtonState.DownPress && buttonState_ != ButtonState.UpPress)
      {
        buttonState_ = ButtonState.None;
      }

      base.OnMouseLeave(e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);

      if (!editMode_)
      {
        var p = ToFreezedPoint(e.Location);

        if (buttonState_ != ButtonState.DownPress && buttonState_ != ButtonState.UpPress)
        {
          var oldBtn = buttonState_;

          if (buttonState_ != ButtonState.UpPress && upRec_.Contains(p))
          {
            buttonState_ = ButtonState.UpHilite;
          }
          else if (buttonState_ != ButtonState.DownPress && downRec_.Contains(p))
          {
            buttonState_ = ButtonState.DownHilite;
          }
          else
          {
            buttonState_ = ButtonState.None;
          }

          if (oldBtn != buttonState_)
          {
            Refresh();
          }
        }
      }
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      base.OnMouseWheel(e);

      if (!editMode_)
      {
        // Each wheel event moves exactly one Step whatever the size of Delta; a Delta of 240 still
        // moves one Step.
        Value = Value + (e.Delta > 0 ? Step : -Step);
      }
    }

    protected override void OnPaintFullImage(Graphics g, Rectangle rec)
    {
      // Layout is recomputed on every paint because the button rectangles depend on the current
      // size and the button images.
      updateLayout(g);

      var bkgndRec = GraphicsLib.AddMargin(rec, boxMargin_);
      var valueRec = GraphicsLib.AddMargin(bkgndRec, innerMargin_);
      { // 背景描画
        int i_idx;
        // Disabled takes priority over edit, edit over focus, and focus over hover.
        if (!Enabled)
        {
          i_idx = 4;
        }
        else if (editMode_)
        {
          i_idx = 3;
        }
        else if (Focused)
        {
          i_idx = 2;
        }
        else if (Hilite)
        {
          i_idx = 1;
        }
        else
        {
          i_idx = 0;
        }
        GraphicsLib.DrawImage(g, bkgndRec, bkgndImgs_[i_idx]);
      }

      // 上ボタン描画
      {
        ImageElement img;
        var btnRec = upRec_;
        // A button at its limit shows the disabled image even while pressed or hovered. A pressed
        // button is drawn shifted one pixel down and right.
        if (Value == MaxValue)
        {
          img = upButtonImgs_[3];
        }
        else if (buttonState_ == ButtonState.UpPress)
        {
          img = upButtonImgs_[2];
          btnRec.X += 1;
          btnRec.Y += 1;
        }
        else if (buttonState_ == ButtonState.UpHilite)
        {
          img = upButtonImgs_[1];
        }
        else
        {
          img = upButtonImgs_[0];
        }
        g.DrawImage(img.Image, btnRec, img.Rect, GraphicsUnit.Pixel);
      }

      // 下ボタン描画
      {
        ImageElement img;
        var btnRec = downRec_;
        if (Value == MinValue)
        {
          img = downButtonImgs_[3];
        }
        else if (buttonState_ == ButtonState.DownPress)
        {
          img = downButtonImgs_[2];
          btnRec.X += 1;
          btnRec.Y += 1;
        }
        else if (buttonState_ == ButtonState.DownHilite)
        {
          img = downButtonImgs_[1];
        }
        else
        {
          img = downButtonImgs_[0];
        }
        g.DrawImage(img.Image, btnRec, img.Rect, GraphicsUnit.Pixel);
      }

      // 値の描画
      if (Font != null)
      {
        using (var sfmt = new StringFormat())
        {
          sfmt.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
          sfmt.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
          sfmt.Trimming = StringTrimming.None;
          GraphicsLib.SetTextAlignFormat(sfmt, textAlign_);

          Brush brush;
          if (!Enabled)
          {
            brush = textBrushes_[3];
          }
          else if (editMode_)
          {
            brush = textBrushes_[2];
          }
          else if (Focused)
          {
            brush = textBrushes_[1];
          }
          else
          {
            brush = textBrushes_[0];
          }

          // Digit 2 gives the format "F2", so Value 3.5 shows as 3.50, using the current culture's
          // decimal separator.
          var fmt = string.Format("F{0}", digit_);
          var txt = (ValuePrefix ?? "") + Value.ToString(fmt) + (ValuePostfix ?? "");
          g.DrawString(txt, Font, brush, valueRec, sfmt);
        }
      }
    }

    private void updateLayout(Graphics g)
    {
      var rec = new Rectangle(Point.Empty, BaseBounds.Size);
      var backRec = rec;
      backRec = GraphicsLib.AddMargin(backRec, boxMargin_);

      upRec_.Size = upButtonImgs_[0].Rect.Size;
      downRec_.Size = downButtonImgs_[0].Rect.Size;
      // Both buttons are right-aligned and sized to their normal images. The up button sits one
      // pixel above the box, and the down button one pixel below it.
      upRec_.X = backRec.Right - upRec_.Width;
      upRec_.Y = backRec.Top - upRec_.Height - 1;
      downRec_.X = backRec.Right - downRec_.Width;
      downRec_.Y = backRec.Bottom + 1;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // PSSpinBox
      // 
      this.Name = "PSSpinBox";
      this.Size = new System.Drawing.Size(231, 53);
      this.ResumeLayout(false);
    }
  }
}
