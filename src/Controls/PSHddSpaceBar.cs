/*
 * Shows how much of one or more drives is free as a percentage from 0 to 100. It refreshes every
 * 30 seconds while the control is visible, and also whenever Drives is set. A handler passed to
 * SetDriveFreeSpaceRatioQueryHandler replaces the built-in calculation. Without one, the free
 * space above SafeFreeSpace on each ready drive is added up and divided by the total size of those
 * drives.
 */
namespace daldenia.PSResourceLib.Controls
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.IO;
  using System.Linq;
  using System.Windows.Forms;

  /// <summary>
  /// ハードディスクの空き容量の合計率を表示するプログレスバー
  /// </summary>
  public class PSHddSpaceBar : PSProgressBar
  {
    private IContainer components;
    private Timer updateTimer_;
    private string[] drives_;
    private DriveFreeSpaceRatioQueryHandler freeRatioQueryHandler_;

    public PSHddSpaceBar()
    {
      InitializeComponent();

      ResourceName = "HddBar";
      Minimum = 0;
      Maximum = 100;
      Value = 0;
      // The timer is created disabled. OnVisibleChanged switches it on and off with Visible, so a
      // hidden bar never polls the drives.
      updateTimer_ = new Timer();
      updateTimer_.Interval = 30000;
      updateTimer_.Tick += (sender, args) =>
      {
        UpdateNow();
      };
    }

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // PSHddSpaceBar
      // 
      this.Name = "HddSpaceBar";
      this.Size = new System.Drawing.Size(281, 23);
      this.ResumeLayout(false);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
        if (updateTimer_ != null)
        {
          updateTimer_.Dispose();
          updateTimer_ = null;
        }
      }
      base.Dispose(disposing);
    }

    public string[] Drives
    {
      get
      {
        return drives_;
      }
      set
      {
        drives_ = value;
        UpdateNow();
      }
    }

    public void SetDriveFreeSpaceRatioQueryHandler(DriveFreeSpaceRatioQueryHandler handler)
    {
      freeRatioQueryHandler_ = handler;
    }

    [Browsable(true)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
    [DefaultValue(0L)]
    public long SafeFreeSpace
    {
      get;
      set;
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      updateTimer_.Enabled = Visible;
      if (Visible)
      {
        UpdateNow();
      }
    }

    public void UpdateNow()
    {
      if (Drives == null || Drives.Length == 0)
      {
        Value = 0;
      }
      else if (freeRatioQueryHandler_ != null)
      {
        // The handler's result is clamped to 0–100 here. The Value setter also clamps it to
        // Minimum and Maximum.
        Value = Math.Max(0, Math.Min(freeRatioQueryHandler_(this, Drives), 100));
      }
      else
      {
        long allSize = 0;
        long allFree = 0;
        foreach (var d in Drives)
        {
          // A drive that cannot be queried, such as a bad drive name, is skipped silently and adds
          // nothing to either sum.
          try
          {
            var info = new DriveInfo(d);
            if (info.IsReady)
            {
              allSize += info.TotalSize;
              // SafeFreeSpace is a reserve taken off each drive and floored at 0. A drive with 10
              // GB free and a 4 GB reserve counts as 6 GB.
              allFree += Math.Max(0, info.TotalFreeSpace - SafeFreeSpace);
            }
          }
          catch
          {
          }
        }
        // If no drive is ready, allSize stays 0, and this branch avoids dividing by it.
        if (allSize == 0)
        {
          Value = 0;
        }
        else
        {
          // For example, 500 GB in total with 125 GB usable free gives 100*125/500 = 25. Integer
          // division truncates, so 24.9 shows as 24.
          Value = (int)(100 * allFree / allSize);
        }
      }
    }
  }
}
