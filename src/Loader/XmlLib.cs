using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;

namespace daldenia.PSResourceLib.Loader
{
	/// <summary>
	/// One attribute an element may carry, and whether it must be present.
	/// </summary>
	internal class AttrData
	{
		public readonly string Name;
		public readonly bool Required;

		public AttrData(string name, bool required)
		{
			Name = name;
			Required = required;
		}
	}

	/// <summary>
	/// Attribute helpers for the resource XML loaders. Every failure is a ResourceParseException
	/// that shows the offending node.
	/// </summary>
	internal static class XmlLib
	{
		/// <summary>
		/// Throws when a required attribute is missing or the node has an attribute the list does not name.
		/// </summary>
		public static void CheckAttr(XmlNode node, AttrData[] allowed)
		{
			foreach (AttrData a in allowed)
				if (a.Required && !node.HasAttribute(a.Name))
					throw new ResourceParseException(node, "required attribute '{0}' not found", a.Name);
			foreach (XmlAttribute attr in node.Attributes)
				if (Array.Find(allowed, a => a.Name == attr.Name) == null)
					throw new ResourceParseException(node, "unknown attribute '{0}'", attr.Name);
		}

		public static bool HasAttribute(this XmlNode node, string name)
		{
			return node.Attributes != null && node.Attributes[name] != null;
		}

		/// <summary>
		/// The attribute's value, or null when the node does not have it.
		/// </summary>
		public static string GetAttrVal(XmlNode node, string name)
		{
			return node.HasAttribute(name) ? node.Attributes[name].Value : null;
		}

		public static bool ParseBool(XmlNode node, string s) { return parse(node, s, StringLib.ParseBool); }
		public static int ParseInt(XmlNode node, string s) { return parse(node, s, StringLib.ParseInt); }
		public static float ParseFloat(XmlNode node, string s) { return parse(node, s, v => float.Parse(v, CultureInfo.InvariantCulture)); }
		public static Point ParsePoint(XmlNode node, string s) { return parse(node, s, StringLib.ParsePoint); }
		public static Size ParseSize(XmlNode node, string s) { return parse(node, s, StringLib.ParseSize); }
		public static Rectangle ParseRect(XmlNode node, string s) { return parse(node, s, StringLib.ParseRect); }
		public static Padding ParseMargin(XmlNode node, string s) { return parse(node, s, StringLib.ParseMargin); }

		/// <summary>
		/// Packed ARGB as StringLib.ParseInt reads it ("#RRGGBB" is opaque).
		/// </summary>
		public static Color ParseColor(XmlNode node, string s) { return Color.FromArgb(ParseInt(node, s)); }

		static T parse<T>(XmlNode node, string s, Func<string, T> parser)
		{
			try
			{
				return parser(s);
			}
			catch (Exception)
			{
				throw new ResourceParseException(node, "invalid value '{0}'", s);
			}
		}
	}
}
