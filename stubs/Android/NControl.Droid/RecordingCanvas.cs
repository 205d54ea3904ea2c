// Stand-in for NControl.Droid: the canvas NControlViewRenderer draws on; it records each shape as a line of text.
using System.Collections.Generic;
using NGraphics;

namespace NControl.Droid
{
	public class RecordingCanvas : ICanvas
	{
		readonly List<string> _shapes = new List<string>();

		public IList<string> Shapes
		{
			get { lock (_shapes) return _shapes.ToArray(); }
		}

		internal void Clear()
		{
			lock (_shapes)
				_shapes.Clear();
		}

		/// <summary>
		/// The pen is never recorded, unlike NGraphics canvases, which stroke with it.
		/// </summary>
		void Add(string shape, Brush brush)
		{
			lock (_shapes)
				_shapes.Add(brush == null ? shape : shape + " " + brush);
		}

		public void DrawRectangle(Rect frame, Pen pen = null, Brush brush = null)
		{
			Add("rectangle " + frame, brush);
		}

		public void DrawRectangle(double x, double y, double width, double height, Pen pen = null, Brush brush = null)
		{
			DrawRectangle(new Rect(x, y, width, height), pen, brush);
		}

		public void DrawEllipse(Rect frame, Pen pen = null, Brush brush = null)
		{
			Add("ellipse " + frame, brush);
		}

		public void DrawPath(IEnumerable<PathOp> ops, Pen pen = null, Brush brush = null)
		{
			Add("path " + string.Join(" ", ops), brush);
		}

		public void DrawLine(double x1, double y1, double x2, double y2, NColor color, double width = 1)
		{
			Add("line " + new Point(x1, y1) + " " + new Point(x2, y2) + " " + color, null);
		}
	}
}
