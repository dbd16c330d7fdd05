using System.Drawing;
using System.Drawing.Drawing2D;
using SvgRendererLibrary.Helpers;
using Xunit;

namespace SvgRendererLibrary.Tests
{
    public class SvgPathTests
    {
        private static RectangleF Arc(float x1, float y1, float rx, float ry, int rotation, int largeArc, int sweep, float x2, float y2)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                SvgPath.AddToPath(path, new PointF(x1, y1), rx, ry, rotation, largeArc, sweep, new PointF(x2, y2));
                return path.GetBounds();
            }
        }

        private static void Near(RectangleF expected, RectangleF actual)
        {
            Assert.Equal(expected.Left, actual.Left, 0);
            Assert.Equal(expected.Top, actual.Top, 0);
            Assert.Equal(expected.Right, actual.Right, 0);
            Assert.Equal(expected.Bottom, actual.Bottom, 0);
        }

        [Theory]
        // From (100,50) to (150,100) with radius 50: the flags pick the centre (100,100) or (150,50)
        // and the short or the long way round it.
        [InlineData(0, 1, 100, 50, 150, 100)]
        [InlineData(1, 0, 50, 50, 150, 150)]
        [InlineData(1, 1, 100, 0, 200, 100)]
        public void FlagsChooseOneOfTheFourArcs(int largeArc, int sweep, float left, float top, float right, float bottom)
        {
            Near(RectangleF.FromLTRB(left, top, right, bottom), Arc(100, 50, 50, 50, 0, largeArc, sweep, 150, 100));
        }

        [Fact]
        public void RadiiTooSmallAreScaledUpToReachTheEnd()
        {
            // A radius of 10 between points 100 apart becomes a half circle of radius 50.
            Near(RectangleF.FromLTRB(0, -50, 100, 0), Arc(0, 0, 10, 10, 0, 0, 1, 100, 0));
        }

        [Fact]
        public void RotationTurnsTheEllipseInDegrees()
        {
            // Turned a quarter, the long axis of 50 runs down from (0,0) to (0,100) and the short one
            // reaches 25 to the left, against the clock.
            Near(RectangleF.FromLTRB(-25, 0, 0, 100), Arc(0, 0, 50, 25, 90, 0, 0, 0, 100));
        }

        [Fact]
        public void ZeroRadiusGivesAStraightLine()
        {
            Near(RectangleF.FromLTRB(0, 0, 100, 50), Arc(0, 0, 0, 10, 0, 0, 1, 100, 50));
        }
    }
}
