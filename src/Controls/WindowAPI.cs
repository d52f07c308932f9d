/*
 * Defines a window-edge enumeration with explicit numeric codes, and a set of combinable
 * window-placement flags that WindowLocator.AddControl casts to uint for DeferWindowPos.
 */
using System;

namespace daldenia.PSResourceLib.Controls
{
	/// <summary>
	/// ウィンドウの辺を指す
	/// </summary>
	public enum WindowEdge
	{
		Top = 3,
		Bottom = 6,
		Left = 1,
		Right = 2,
		TopLeft = 4,
		TopRight = 5,
		BottomLeft = 7,
		BottomRight = 8,
	}

	/// <summary>
	/// ウィンドウ位置変更時に指定するフラグ
	/// </summary>
	[Flags]
	public enum WindowLocateOptions : uint
	{
		NoSize = 0x0001,
		NoMove = 0x0002,
		NoZorder = 0x0004,
		NoRedraw = 0x0008,
		NoActivate = 0x0010,
		FrameChanged = 0x0020,
		ShowWindow = 0x0040,
		HideWindow = 0x0080,
		NoCopyBits = 0x0100,
		NoOwnerZorder = 0x0200,
		NoSendChanging = 0x0400,
	}
}
