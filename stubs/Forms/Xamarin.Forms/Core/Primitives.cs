// Stand-in for Xamarin.Forms: Thickness, Rectangle, GridLength/GridUnitType, and the enums the app sets (NamedSize, FontAttributes, TextAlignment, StackOrientation, ScrollOrientation, ToolbarItemOrder, TargetPlatform).
using System;

namespace Xamarin.Forms
{
	public struct Thickness
	{
		public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
		public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }

		public Thickness(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; set; }
		public double Top { get; set; }
		public double Right { get; set; }
		public double Bottom { get; set; }

		public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
	}

	public struct Rectangle
	{
		public Rectangle(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public double X { get; set; }
		public double Y { get; set; }
		public double Width { get; set; }
		public double Height { get; set; }
	}

	public enum GridUnitType { Absolute, Star, Auto }

	public struct GridLength
	{
		public GridLength(double value) : this(value, GridUnitType.Absolute) { }

		/// <summary>
		/// No check is made on the value or the unit here, unlike Xamarin.Forms, whose GridLength
		/// throws ArgumentException for a negative or NaN value or an undefined GridUnitType.
		/// </summary>
		public GridLength(double value, GridUnitType type)
		{
			Value = value;
			GridUnitType = type;
		}

		public double Value { get; }
		public GridUnitType GridUnitType { get; }
		public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
	}

	public enum NamedSize { Default, Micro, Small, Medium, Large }

	[Flags]
	public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }

	public enum TextAlignment { Start, Center, End }

	public enum StackOrientation { Vertical, Horizontal }

	public enum ScrollOrientation { Vertical, Horizontal, Both }

	public enum ToolbarItemOrder { Default, Primary, Secondary }

	public enum TargetPlatform { Other, iOS, Android }
}
