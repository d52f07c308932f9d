using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using daldenia.PSResourceLib.Drawing;
using Xunit;

namespace daldenia.PSResourceLib.Tests
{
	/// <summary>
	/// Reads the test skin res/TestSkin.xml (copied from TestSkin/) from disk and from a pack.
	/// PSResource is one per process, so a test that replaces it loads "Control" again.
	/// </summary>
	[Collection("PSResource")]
	public class ResourceTests
	{
		static readonly string exeDir = Path.GetDirectoryName(Application.ExecutablePath);

		[Fact]
		public void LoadsSkinFromDisk()
		{
			try
			{
				PSResource.Initialize("TestSkin");
				assertTestSkin();
			}
			finally
			{
				PSResource.Initialize("Control");
			}
		}

		[Fact]
		public void PacksSkinAndLoadsPack()
		{
			string pack = Path.Combine(exeDir, "TestSkin.psxres");
			try
			{
				PSResource.MakeResourcePackage(pack, Path.Combine(exeDir, "res"), "TestSkin");
				PSResource.Initialize("TestSkin");
				assertTestSkin();
			}
			finally
			{
				File.Delete(pack);
				PSResource.Initialize("Control");
			}
		}

		static void assertTestSkin()
		{
			PSResource res = PSResource.Instance;
			// from TestSkinParts/Global.xml, included by both documents
			Assert.Equal(1234, res.GlobalProp.MouseHoldDetectTime);
			ResControl c = res.GetControl("Child");
			// inherit="Base" (from the included TestSkinParts/Base.xml); pos moves only the location
			Assert.Equal(new Rectangle(5, 6, 100, 50), c.Bounds);
			Assert.Equal(7, c.Props.GetInt("baseInt"));
			Assert.Equal(new Size(1, 1), res.GetControl("Child/inner").Bounds.Size);
			Assert.Same(res.GetControl("Linked"), c.GetSubControl("Linked"));
			// declared after the link, before it is resolved
			Assert.Same(res.GetControl("Linked"), res.GetControl("Child/linkedCopy").InheritControl);
			// aliases "on, off" of the sprite sheet's elements: left half red, right half blue
			ImageElement on = c.GetImage("on"), off = c.GetImage("off");
			Assert.Equal(new Rectangle(2, 0, 2, 2), off.Rect);
			Assert.Equal(Color.Red.ToArgb(), on.Image.GetPixel(on.X, on.Y).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), off.Image.GetPixel(off.X, off.Y).ToArgb());
			Assert.Null(c.TryGetImage("none"));

			ResProperty p = c.Props;
			Assert.Equal(1, p.GetInt("b"));
			Assert.Equal(16, p.GetInt("i"));
			Assert.Equal("text", p.GetString("s"));
			Assert.Equal(new Point(1, 2), p.GetPoint("pt"));
			Assert.Equal(new Size(3, 4), p.GetSize("sz"));
			Assert.Equal(new Padding(1, 2, 3, 4), p.GetMargin("m"));
			Assert.Equal(new Rectangle(1, 2, 3, 4), p.GetRect("r"));
			Assert.Equal(Color.FromArgb(0x80, 0x10, 0x20, 0x30), p.GetColor("c"));
			Assert.Equal(Color.FromArgb(0x10, 0x20, 0x30), ((SolidBrush)p.GetBrush("br")).Color);
			PSFont f = p.GetFont("f");
			Assert.Equal(12f, f.Size);
			Assert.Equal(GraphicsUnit.Pixel, f.Unit);
			Pen pen = p.GetPen("p");
			Assert.Equal(Color.Red.ToArgb(), pen.Color.ToArgb());
			Assert.Equal(2f, pen.Width);
		}

		[Theory]
		[InlineData("<ctrl rect=\"0,0,1,1\"/>", "ctrl")]                   // required id missing
		[InlineData("<ctrl id=\"x\"><font id=\"f\"/></ctrl>", "font")]     // required height missing
		[InlineData("<ctrl id=\"x\" color=\"1\"/>", "ctrl")]              // attribute not in the list
		[InlineData("<ctrl id=\"x\" rect=\"0,0,1\"/>", "ctrl")]           // value StringLib rejects
		public void ParseErrorShowsNode(string ctrl, string node)
		{
			File.WriteAllText(Path.Combine(exeDir, "res", "TestSkinBad.xml"), "<psres><ui>" + ctrl + "</ui></psres>");
			ResourceParseException e = Assert.Throws<ResourceParseException>(() => PSResource.Initialize("TestSkinBad"));
			Assert.Equal(node, e.ErrorNode.Name);
		}

		[Fact]
		public void EncryptedLogHidesText()
		{
			string path = Path.Combine(Path.GetTempPath(), "PSResourceLibTests.enc.log");
			byte[] key = Encoding.UTF8.GetBytes("test key");
			PSDebug.CreateLogFile(path, key);
			PSDebug.CreateLogFile(path, key); // replaces the open log
			PSDebug.Log("secret line {0}", 42);
			PSDebug.CloseLogFile();
			byte[] data = File.ReadAllBytes(path);
			File.Delete(path);
			Assert.DoesNotContain("secret line", Encoding.UTF8.GetString(data));
			// EncryptStream: AES-CBC, key SHA-256(key), the IV leads the file; Close wrote the last block
			using (Aes aes = Aes.Create())
			{
				aes.Key = SHA256.Create().ComputeHash(key);
				aes.IV = data.Take(16).ToArray();
				byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
				Assert.Contains("secret line 42", Encoding.UTF8.GetString(plain));
			}
		}
	}
}
