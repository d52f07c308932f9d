/*
 * Lists the kinds of values a resource property can hold.
 */
using System;
using System.Drawing;

namespace daldenia.PSResourceLib
{
	/// <summary>
	/// プロパティの種類
	/// </summary>
	public enum PropertyType
	{
		Int,
		String,
		Point,
		Size,
		Margin,
		Rect,
		Color,
		Brush,
		Font,
		Pen,
	}
}
