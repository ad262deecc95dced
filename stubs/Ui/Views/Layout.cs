// Stand-in for the maker's UI framework: placing values (Gravity, GravityFlags, MyGravity, TextAlignment,
// LayoutParams, Padding) and the tip arrow direction (AMPopTipDirection). The names are the ones the app's
// screens use; several names stand for the same place.
using System;

namespace Shared
{
	/// <summary>Where a view sits in its parent (View.X / View.Y follow it).</summary>
	[Flags]
	public enum Gravity
	{
		Left = 1,
		Right = 2,
		CenterHorizontal = 4,
		Top = 8,
		Bottom = 16,
		CenterVertical = 32,
		FillVertical = 64,
		Center = CenterHorizontal | CenterVertical,

		LEFT = Left,
		Start = Left,
		Botton = Bottom,
		CENTER = Center,
		Middle = Center,
		CenterY = CenterVertical,
		VCenter = CenterVertical,
		CenterV = CenterVertical,
		Center_Vertical = CenterVertical,
		VerticalCenter = CenterVertical,
		HCenter = CenterHorizontal,
		CenterH = CenterHorizontal,
		CENTER_HORIZONTAL = CenterHorizontal,
		Center_Horizontal = CenterHorizontal,
		CenterLeft = CenterVertical | Left,
		LeftCenter = CenterVertical | Left,
		Left_Center = CenterVertical | Left,
		CenterRight = CenterVertical | Right,
		TopCenter = Top | CenterHorizontal,
	}

	/// <summary>Gravity values under the other name the screens use.</summary>
	public static class GravityFlags
	{
		public const Gravity Center = Gravity.Center;
		public const Gravity Left = Gravity.Left;
	}

	/// <summary>Gravity values under the other name the screens use.</summary>
	public static class MyGravity
	{
		public const Gravity CenterVertical = Gravity.CenterVertical;
	}

	/// <summary>Where a view's text sits inside the view.</summary>
	[Flags]
	public enum TextAlignment
	{
		Left = 1,
		Right = 2,
		CenterHorizontal = 4,
		Top = 8,
		Bottom = 16,
		CenterVertical = 32,
		Center = CenterHorizontal | CenterVertical,

		LEFT = Left,
		L = Left,
		Start = Left,
		Begin = Left,
		TEXT_START = Left,
		VIEW_START = Left,
		RIGHT = Right,
		FarEdge = Right,
		CENTER = Center,
		Middle = Center,
		MiddleCenter = Center,
		Middle_Center = Center,
		CenterMiddle = Center,
		CenterBoth = Center,
		NearCenter = Center,
		Gravity = Center,
		GRAVITY = Center,
		CenterY = CenterVertical,
		VCenter = CenterVertical,
		VerticalCenter = CenterVertical,
		UnTop = CenterVertical,
		CenterLeft = CenterVertical | Left,
		LeftCenter = CenterVertical | Left,
		Left_Center = CenterVertical | Left,
		LEFT_CENTER = CenterVertical | Left,
		LeftMiddle = CenterVertical | Left,
		MiddleLeft = CenterVertical | Left,
		VCenterLeft = CenterVertical | Left,
		CenterRight = CenterVertical | Right,
		RightCenter = CenterVertical | Right,
		MiddleRight = CenterVertical | Right,
		TopLeft = Top | Left,
		Left_Top = Top | Left,
		LeftOrTop = Top | Left,
		TopCenter = Top | CenterHorizontal,
		TopRight = Top | Right,
		BottomLeft = Bottom | Left,
		BaseLine = Bottom | Left,
		BottomCenter = Bottom | CenterHorizontal,
		BottomRight = Bottom | Right,
	}

	/// <summary>Size values: MatchParent makes a view as wide / high as its parent.</summary>
	public static class LayoutParams
	{
		public const int MatchParent = -1;
	}

	/// <summary>Space between a view's edge and its content.</summary>
	public class Padding
	{
		public int Top, Left, Bottom, Right;

		public Padding(int top, int left, int bottom, int right)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}
	}

	/// <summary>The side a Tip's arrow points to.</summary>
	public enum AMPopTipDirection
	{
		None,
		Up,
		Down,
		Left,
		Right,

		AMPopTipDirectionNone = None,
		AMPopTipDirectionUp = Up,
		Top = Up,
		DirectionTop = Up,
		Bottom = Down,
	}
}
