namespace daldenia.PSResourceLib.Drawing
{
	/// <summary>
	/// Fonts chosen by their role instead of a face name.
	/// </summary>
	public enum SpecialFontType
	{
		/// <summary>The resource's default font, used by a &lt;font&gt; without a face.</summary>
		ResourceDefault,
		/// <summary>Secondary text such as the splash window's version string.</summary>
		SubMessage,
	}
}
