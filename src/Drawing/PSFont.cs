using System;
using System.Drawing;

namespace daldenia.PSResourceLib.Drawing
{
	/// <summary>
	/// Font given by a face name or a SpecialFontType. It owns one System.Drawing.Font, which the
	/// implicit conversion hands out and which stays valid until Dispose.
	/// </summary>
	public class PSFont : IDisposable
	{
		Font font_;

		public PSFont(string face, float height, FontStyle style, GraphicsUnit unit)
		{
			font_ = new Font(face, height, style, unit);
		}

		/// <summary>
		/// Every special type uses the generic sans-serif family.
		/// </summary>
		public PSFont(SpecialFontType type, float height, FontStyle style, GraphicsUnit unit)
		{
			SpecialType = type;
			font_ = new Font(FontFamily.GenericSansSerif, height, style, unit);
		}

		public PSFont(SpecialFontType type, float size)
			: this(type, size, FontStyle.Regular, GraphicsUnit.Point)
		{
		}

		/// <summary>
		/// Copy of prototype with another size; face or special type, style and unit are kept.
		/// </summary>
		public PSFont(PSFont prototype, float size)
		{
			SpecialType = prototype.SpecialType;
			font_ = new Font(prototype.font_.FontFamily, size, prototype.font_.Style, prototype.font_.Unit);
		}

		/// <summary>The special type, or null for a font given by face name.</summary>
		internal SpecialFontType? SpecialType { get; private set; }

		public float Size { get { return font_.Size; } }

		public GraphicsUnit Unit { get { return font_.Unit; } }

		/// <summary>Line spacing in pixels, as Font.GetHeight().</summary>
		public float GetHeight()
		{
			return font_.GetHeight();
		}

		public void Dispose()
		{
			font_.Dispose();
		}

		public static implicit operator Font(PSFont f)
		{
			return f.font_;
		}

		public static explicit operator PSFont(Font f)
		{
			return new PSFont(f.Name, f.Size, f.Style, f.Unit);
		}
	}
}
