/*
 * Provides a fixed set of line-end marker shapes, each held as a static instance. Each instance
 * pairs an Id, a base inset and a drawing routine. Write hands a GraphicsPath to that routine,
 * which appends geometry around the origin (0, 0). The arrow shapes have their tip at the origin
 * and open toward positive x.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace SvgRendererLibrary.Helpers {
	/// <summary>
	/// Represents an END for a line.
	/// </summary>
	public class LineMarker {

		static Point origin = new Point(0, 0);

		/// <summary>
		/// Set from the constructor argument: 0 for None, 1 for Circle and 2 for each arrow.
		/// </summary>
		public readonly float BaseInset;

		public readonly float WidthScale;

		public readonly string Id;

		private readonly WriteMarkerDelegate _writeMarker;

		delegate void WriteMarkerDelegate(GraphicsPath path);

		public void Write(GraphicsPath path) {
			_writeMarker.Invoke(path);
		}

		public static readonly LineMarker None = new LineMarker("None", WriteNone, 0);
		public static readonly LineMarker Circle = new LineMarker("Circle", WriteCircle, 1);
		public static readonly LineMarker Arrow = new LineMarker("Arrow", WriteArrow, 2);
		public static readonly LineMarker FillArrow = new LineMarker("FillArrow", WriteFillArrow, 2);
		public static readonly LineMarker StealthArrow = new LineMarker("StealthArrow", WriteStealthArrow, 2);

		public LineMarker() {
		}

		// ctor
		private LineMarker(string desc, WriteMarkerDelegate writeMarker, int baseInset) {
			// The description gets an "m" prefix, so Arrow's Id is "mArrow".
			Id = "m" + desc;
			BaseInset = baseInset;
			WidthScale = 1.0f;
			_writeMarker = writeMarker;
		}


		private static void WriteNone(GraphicsPath path) {
			// intentionally empty
		}

		private static void WriteCircle(GraphicsPath path) {
			int radius = 2;
			// A radius of 2 gives the rectangle (-2, -2, 4, 4), centred on the origin.
			path.AddEllipse(new Rectangle(origin.X - radius, origin.Y - radius, radius*2, radius*2));
		}

		private static void WriteArrow(GraphicsPath path) {
			Point p = origin;
			// Point is a struct, so p is a copy and offsetting it leaves origin unchanged; the two
			// separate lines form an open chevron.
			p.Offset(6, -3);
			path.AddLine(origin, p);
			p = origin;
			p.Offset(6, 3);
			path.AddLine(origin, p);
		}

		private static void WriteFillArrow(GraphicsPath path) {
			List<Point> points = new List<Point>();
			points.Add(origin); // top left
			Point p = origin;
			p.Offset(6, -3);
			points.Add(p);
			p = origin;
			p.Offset(6, 3);
			points.Add(p);
			// A closed triangle with its tip at the origin and its base from (6, -3) to (6, 3).
			path.AddPolygon(points.ToArray());
		}

		private static void WriteStealthArrow(GraphicsPath path) {
			List<Point> points = new List<Point>();
			points.Add(origin); // top left
			Point p = origin;
			p.Offset(6, -3);
			points.Add(p);
			p = origin;
			// The vertex (3, 0) notches the back of the triangle, giving a four-point polygon.
			p.Offset(3, 0);
			points.Add(p);
			p = origin;
			p.Offset(6, 3);
			points.Add(p);
			path.AddPolygon(points.ToArray());
		}
	}
}
