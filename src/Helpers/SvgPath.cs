using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SvgRendererLibrary.Helpers
{
    /// <summary>
    /// Adds the SVG path segments that GraphicsPath has no call for.
    /// </summary>
    public static class SvgPath
    {
        /// <summary>
        /// Adds the SVG elliptical arc from start to end to the path.
        /// </summary>
        /// <param name="xAxisRotation">Rotation of the ellipse in degrees</param>
        /// <param name="largeArc">Non-zero for the arc of more than 180 degrees</param>
        /// <param name="sweep">Non-zero for the arc that runs clockwise on screen</param>
        public static void AddToPath(GraphicsPath path, PointF start, float rx, float ry, int xAxisRotation, int largeArc, int sweep, PointF end)
        {
            // An arc whose ends meet draws nothing, and a zero radius gives a straight line.
            if (start == end) return;
            if (rx == 0 || ry == 0)
            {
                path.AddLine(start, end);
                return;
            }

            // Center parameterization, as in the SVG implementation notes (F.6.5).
            double phi = xAxisRotation * Math.PI / 180.0;
            double cos = Math.Cos(phi);
            double sin = Math.Sin(phi);
            double dx = (start.X - end.X) / 2.0;
            double dy = (start.Y - end.Y) / 2.0;
            double x1 = cos * dx + sin * dy;
            double y1 = -sin * dx + cos * dy;
            double a = Math.Abs(rx);
            double b = Math.Abs(ry);

            // Radii too small to reach the end are scaled up until they just do.
            double lambda = x1 * x1 / (a * a) + y1 * y1 / (b * b);
            if (lambda > 1)
            {
                a *= Math.Sqrt(lambda);
                b *= Math.Sqrt(lambda);
            }

            double num = a * a * b * b - a * a * y1 * y1 - b * b * x1 * x1;
            double den = a * a * y1 * y1 + b * b * x1 * x1;
            double factor = Math.Sqrt(Math.Max(0, num / den));
            if ((largeArc != 0) == (sweep != 0)) factor = -factor;
            double cx1 = factor * a * y1 / b;
            double cy1 = -factor * b * x1 / a;
            double cx = cos * cx1 - sin * cy1 + (start.X + end.X) / 2.0;
            double cy = sin * cx1 + cos * cy1 + (start.Y + end.Y) / 2.0;

            double theta = Math.Atan2((y1 - cy1) / b, (x1 - cx1) / a);
            double delta = Math.Atan2((-y1 - cy1) / b, (-x1 - cx1) / a) - theta;
            if (sweep != 0 && delta < 0) delta += 2 * Math.PI;
            else if (sweep == 0 && delta > 0) delta -= 2 * Math.PI;

            // Each piece of at most a quarter turn is one cubic Bezier on the unit circle, mapped
            // onto the rotated ellipse.
            int segments = (int)Math.Ceiling(Math.Abs(delta) / (Math.PI / 2));
            double step = delta / segments;
            double k = 4.0 / 3.0 * Math.Tan(step / 4);
            Func<double, double, PointF> map = (ux, uy) => new PointF(
                (float)(cx + a * ux * cos - b * uy * sin),
                (float)(cy + a * ux * sin + b * uy * cos));
            for (int i = 0; i < segments; i++)
            {
                double t1 = theta + i * step;
                double t2 = t1 + step;
                path.AddBezier(
                    map(Math.Cos(t1), Math.Sin(t1)),
                    map(Math.Cos(t1) - k * Math.Sin(t1), Math.Sin(t1) + k * Math.Cos(t1)),
                    map(Math.Cos(t2) + k * Math.Sin(t2), Math.Sin(t2) - k * Math.Cos(t2)),
                    map(Math.Cos(t2), Math.Sin(t2)));
            }
        }
    }
}
