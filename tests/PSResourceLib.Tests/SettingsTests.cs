/*
 * Checks that ApplicationSettings round-trips an object through a file, and that StringLib's
 * parsers accept the listed forms and throw ArgumentException otherwise.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Xunit;

namespace daldenia.PSResourceLib.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void SaveThenLoadGivesTheSameObjectAndMissingFileGivesNull()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			// Neither dir nor sub exists yet, so Save has to create the folders itself.
			string path = Path.Combine(dir, "sub", "settings.bin");
			ApplicationSettings.Save(path, new List<string> { "a", "b" });
			Assert.Equal(new[] { "a", "b" }, (List<string>)ApplicationSettings.Load(path));
			// A file that is missing yields null, not an exception.
			Assert.Null(ApplicationSettings.Load(Path.Combine(dir, "none.bin")));
		}

		/// <summary>
		/// A six-digit colour gets alpha FF, so "#102030" reads as 0xFF102030, while eight digits
		/// keep the given alpha.
		/// </summary>
		[Theory]
		[InlineData("#102030", unchecked((int)0xFF102030))]
		[InlineData("#80102030", unchecked((int)0x80102030))]
		[InlineData("0x1F", 31)]
		[InlineData("-12", -12)]
		public void ParseIntReadsColoursHexAndDecimal(string s, int expected)
		{
			Assert.Equal(expected, StringLib.ParseInt(s));
		}

		[Theory]
		[InlineData("#12345")]
		[InlineData("abc")]
		[InlineData(null)]
		public void ParseIntErrorsAreArgumentExceptions(string s)
		{
			// Assert.Throws wants this exact type, so a derived exception, such as one raised for
			// null, would fail the test.
			Assert.Throws<ArgumentException>(() => StringLib.ParseInt(s));
		}

		[Fact]
		public void ListParsersReadCommaListsAndRejectWrongCounts()
		{
			Assert.Equal(new Rectangle(1, 2, 3, 4), StringLib.ParseRect("1,2,3,4"));
			Assert.Equal(new System.Windows.Forms.Padding(1, 2, 3, 4), StringLib.ParseMargin("1,2,3,4"));
			Assert.Equal(new Size(5, 6), StringLib.ParseSize("5,6"));
			Assert.Equal(new Point(7, 8), StringLib.ParsePoint("7,8"));
			Assert.True(StringLib.ParseBool("true"));
			// Case matters: "True" is rejected though "true" parses.
			Assert.Throws<ArgumentException>(() => StringLib.ParseBool("True"));
			Assert.Throws<ArgumentException>(() => StringLib.ParseRect("1,2,3"));
			Assert.Throws<ArgumentException>(() => StringLib.ParseSize("1"));
		}
	}
}
