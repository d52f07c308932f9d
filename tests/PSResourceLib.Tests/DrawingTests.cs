/*
 * Checks how a PSControl scales and paints once frozen at a size ratio: fonts sized by the ratio,
 * painting after zero-width base bounds, a lazy resource lookup that fails on an unknown name, a
 * mapped layout panel that keeps logical units, and image regions built from opaque pixels.
 * PlainControl is a PSControl subclass with nothing added, so these tests exercise only base
 * behaviour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using daldenia.PSResourceLib.Controls;
using daldenia.PSResourceLib.Drawing;
using Xunit;

namespace daldenia.PSResourceLib.Tests
{
	public class DrawingTests
	{
		class PlainControl : PSControl
		{
		}

		[Fact]
		public void FrozenControlDrawsTextWithItsFontScaledByTheRatio()
		{
			using (var ctrl = new PlainControl { Bounds = new Rectangle(0, 0, 200, 100) })
			using (var bmp = new Bitmap(10, 10))
			using (var g = Graphics.FromImage(bmp))
			{
				ctrl.Font = new PSFont("DejaVu Sans", 10, FontStyle.Regular, GraphicsUnit.Pixel);
				ctrl.Freeze(2);
				// Font now holds the base size 5; SizedFont is 10, then 15 once the ratio becomes 3.
				float baseWidth = g.MeasureString("Sample text 123", ctrl.Font).Width;
				// Widths are compared as ratios, so font metrics don't matter, and each range
				// allows about ten percent either way.
				Assert.InRange(g.MeasureString("Sample text 123", ctrl.SizedFont).Width / baseWidth, 1.8, 2.2);
				ctrl.SizeRatio = 3;
				Assert.InRange(g.MeasureString("Sample text 123", ctrl.SizedFont).Width / baseWidth, 2.7, 3.3);
				ctrl.BaseFontSize = 10;
				// BaseFontSize 10 at ratio 3 gives a size of 30, six times the base 5, hence 5.4
				// to 6.6.
				Assert.InRange(g.MeasureString("Sample text 123", ctrl.SizedFont).Width / baseWidth, 5.4, 6.6);
			}
		}

		[Fact]
		public void FrozenControlStillPaintsAfterItsBaseBoundsHadNoWidth()
		{
			Skin.Load();
			using (var ctrl = new PlainControl { Bounds = new Rectangle(0, 0, 20, 10) })
			using (var bmp = new Bitmap(20, 10))
			using (var g = Graphics.FromImage(bmp))
			{
				ctrl.Freeze(2);
				ctrl.BaseBounds = new Rectangle(0, 0, 0, 5);
				// The magenta background means any pixel the control paints shows as a change at
				// (5,5).
				g.Clear(Color.Magenta);
				ctrl.OnPaintFace(g);
				Assert.NotEqual(Color.Magenta.ToArgb(), bmp.GetPixel(5, 5).ToArgb());
			}
		}

		[Fact]
		public void UnknownResourceNameThrowsArgumentException()
		{
			Skin.Load();
			// Setting the unknown name doesn't throw; the ArgumentException comes only when
			// Resource is read.
			using (var ctrl = new PlainControl { ResourceName = "Dialog/noSuchPart" })
				Assert.Throws<ArgumentException>(() => ctrl.Resource);
		}

		[Fact]
		public void MappedPanelKeepsTheLayoutInLogicalUnitsAndScalesItByTheRatio()
		{
			using (var panel = new PSMappedLayoutPanel { Bounds = new Rectangle(0, 0, 300, 200) })
			{
				var child = new Control();
				panel.Controls.Add(child);
				panel.InnerMapOffset = new Padding(30, 20, 30, 20);
				panel.SetTablePosition(child, ControlAlignment.MiddleCenter);
				panel.SetTablePosition(child, ControlAlignment.MiddleCenter); // its own cell again: no change
				panel.SetAlignmentMargin(child, new Padding(10));
				// The panel is 300x200 and its offsets 30/20 leave 240x160 at (30,20); a margin of
				// 10 on each side gives (40,30,220,140).
				Assert.Equal(new Rectangle(40, 30, 220, 140), child.Bounds);

				// Logical panel 150x100, offsets 15/10, margin 5: the child is (20,15,110,70) times 3.
				panel.Freeze(2);
				panel.SizeRatio = 3;
				panel.PerformLayout();
				Assert.Equal(new Rectangle(60, 45, 330, 210), child.Bounds);
			}
		}

		[Fact]
		public void ImageRegionHoldsOnlyTheOpaquePixels()
		{
			using (var bmp = new Bitmap(3, 1))
			{
				bmp.SetPixel(0, 0, Color.Red);
				bmp.SetPixel(1, 0, Color.Black); // the transparent colour of the default overload
				bmp.SetPixel(2, 0, Color.Red);
				using (Region rgn = GraphicsLib.CreateImageRegion(bmp, new Rectangle(0, 0, 3, 1)))
				{
					// Each pixel is tested on its own: both red ends are in the region and the
					// black middle is not.
					Assert.True(rgn.IsVisible(0, 0));
					Assert.False(rgn.IsVisible(1, 0));
					Assert.True(rgn.IsVisible(2, 0));
				}
			}
		}
	}
}
