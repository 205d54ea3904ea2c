// Stand-in for NGraphics: ICanvas and the shapes, brushes and colours drawn on it. The colour type is NColor here
// (NGraphics calls it Color), because its callers also open Xamarin.Forms and use Forms' Color by its short name.
using System;
using System.Collections.Generic;

namespace NGraphics
{
	public struct NColor
	{
		public byte R, G, B, A;

		public NColor(double red, double green, double blue, double alpha = 1)
		{
			R = ToByte(red); G = ToByte(green); B = ToByte(blue); A = ToByte(alpha);
		}

		static byte ToByte(double value) => (byte)Math.Round(Math.Clamp(value, 0, 1) * 255);

		public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
	}

	public static class Colors
	{
		public static readonly NColor White = new NColor(1, 1, 1);
	}

	public struct Point
	{
		public double X, Y;

		public Point(double x, double y) { X = x; Y = y; }

		public override string ToString() => $"({X:0.##}, {Y:0.##})";
	}

	public struct Rect
	{
		public double X, Y, Width, Height;

		public Rect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }

		public override string ToString() => $"({X:0.##}, {Y:0.##}, {Width:0.##} x {Height:0.##})";
	}

	public class Pen { }

	public abstract class Brush { }

	public class SolidBrush : Brush
	{
		public NColor Color;

		public SolidBrush(NColor color) { Color = color; }

		public override string ToString() => Color.ToString();
	}

	public abstract class PathOp { }

	public class MoveTo : PathOp
	{
		public Point Point;
		public MoveTo(Point point) { Point = point; }
		public override string ToString() => "M" + Point;
	}

	public class LineTo : PathOp
	{
		public Point Point;
		public LineTo(Point point) { Point = point; }
		public override string ToString() => "L" + Point;
	}

	public class ClosePath : PathOp
	{
		public override string ToString() => "Z";
	}

	/// <summary>
	/// Only five drawing methods here; NGraphics' ICanvas also has text, image, transform and save
	/// and restore state calls.
	/// </summary>
	public interface ICanvas
	{
		void DrawRectangle(Rect frame, Pen pen = null, Brush brush = null);
		void DrawRectangle(double x, double y, double width, double height, Pen pen = null, Brush brush = null);
		void DrawEllipse(Rect frame, Pen pen = null, Brush brush = null);
		void DrawPath(IEnumerable<PathOp> ops, Pen pen = null, Brush brush = null);
		void DrawLine(double x1, double y1, double x2, double y2, NColor color, double width = 1);
	}
}
