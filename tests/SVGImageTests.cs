/*
 * Renders small inline SVG documents with SVGImage and checks single pixels of the resulting
 * Bitmap for the expected colour, or for alpha 0 where nothing should be painted. Each test's
 * viewBox matches the render size, so one user unit is one pixel and shape coordinates can be read
 * straight off as pixel positions.
 */
using System.Drawing;
using System.Xml;
using SvgRendererLibrary.Helpers;
using Xunit;

namespace SvgRendererLibrary.Tests
{
    public class SVGImageTests
    {
        private static XmlDocument Load(string svg)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(svg);
            return doc;
        }

        [Fact]
        public void DocumentConstructorRendersTheLoadedDocument()
        {
            XmlDocument doc = Load(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 100 50\">" +
                "<rect x=\"20\" y=\"10\" width=\"30\" height=\"20\" fill=\"#00ff00\"/></svg>");
            // Pixel (35,20) lies inside the rect's span of 20..50 by 10..30, and (10,20) lies to
            // its left, where the unpainted background is expected to stay fully transparent.
            using (Bitmap image = new SVGImage(doc).Render(100, 50))
            {
                Assert.Equal(Color.Lime.ToArgb(), image.GetPixel(35, 20).ToArgb());
                Assert.Equal(0, image.GetPixel(10, 20).A);
            }
        }

        /// <summary>
        /// One case has no namespace and the other has the SVG namespace; the styling must reach
        /// the rect either way.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData(" xmlns=\"http://www.w3.org/2000/svg\"")]
        public void RenderReadsTheStyleSheetOfADocumentWithOrWithoutNamespace(string xmlns)
        {
            // The rect has no fill of its own, so blue at (35,20) can only come from the .bar rule
            // in the style element.
            XmlDocument doc = Load(
                "<svg" + xmlns + " viewBox=\"0 0 100 50\"><style>.bar { fill: #0000ff; }</style>" +
                "<rect class=\"bar\" x=\"20\" y=\"10\" width=\"30\" height=\"20\"/></svg>");
            // This overload takes the document at render time instead of in the constructor.
            using (Bitmap image = new SVGImage().Render(100, 50, doc))
            {
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(35, 20).ToArgb());
            }
        }

        [Fact]
        public void UseDrawsTheSymbolAndTheGroupItNames()
        {
            XmlDocument doc = Load(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"200\" height=\"100\" viewBox=\"0 0 200 100\">" +
                "<defs>" +
                "<symbol id=\"dot\" viewBox=\"0 0 20 20\"><circle cx=\"10\" cy=\"10\" r=\"10\" fill=\"red\"/></symbol>" +
                "<g id=\"grp\"><rect x=\"0\" y=\"0\" width=\"20\" height=\"20\" fill=\"blue\"/></g>" +
                "</defs>" +
                "<rect x=\"0\" y=\"0\" width=\"200\" height=\"100\" fill=\"white\"/>" +
                "<use xlink:href=\"#dot\" x=\"10\" y=\"10\" width=\"40\" height=\"40\"/>" +
                "<use xlink:href=\"#grp\" x=\"100\" y=\"10\"/>" +
                "<rect x=\"0\" y=\"80\" width=\"10\" height=\"10\" fill=\"black\"/>" +
                "</svg>");
            // The symbol's 20-unit viewBox is drawn into a 40-unit box at (10,10), so it is scaled
            // by 2 and its circle becomes centre (30,30) with radius 20. The group is only moved,
            // so its rect covers 100..120 by 10..30.
            using (Bitmap image = new SVGImage(doc).Render(200, 100))
            {
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(30, 30).ToArgb());
                // (13,13) lies inside the use box, but it is about 24 from the circle's centre
                // (30,30), which is past the radius of 20.
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(13, 13).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(110, 20).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(5, 5).ToArgb());
                // (125,20) lies right of the moved rect, which shows that the group is not
                // stretched the way the symbol is.
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(125, 20).ToArgb());
                // The group's move is undone, so what follows the use stands where it says.
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(5, 85).ToArgb());
            }
        }

        [Fact]
        public void UrlReferencesKeepTheWholeId()
        {
            XmlDocument doc = Load(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 300 100\"><defs>" +
                "<linearGradient id=\"chart:shade\"><stop offset=\"0%\" stop-color=\"lime\"/><stop offset=\"100%\" stop-color=\"lime\"/></linearGradient>" +
                "<linearGradient id=\"colour\"><stop offset=\"0%\" stop-color=\"red\"/><stop offset=\"100%\" stop-color=\"red\"/></linearGradient>" +
                "<clipPath id=\"clipper\"><rect x=\"100\" y=\"0\" width=\"50\" height=\"100\"/></clipPath>" +
                "</defs>" +
                "<rect x=\"0\" y=\"0\" width=\"100\" height=\"100\" fill=\"url(#colour)\"/>" +
                "<rect x=\"100\" y=\"0\" width=\"100\" height=\"100\" fill=\"blue\" clip-path=\"url(#clipper)\"/>" +
                "<rect x=\"200\" y=\"0\" width=\"100\" height=\"100\" fill=\"url(#chart:shade)\"/></svg>");
            // The clip rect spans 100..150, so the blue rect from 100 to 200 is expected only in
            // its left half.
            using (Bitmap image = new SVGImage(doc).Render(300, 100))
            {
                // The id keeps what follows its colon.
                Assert.Equal(Color.Lime.ToArgb(), image.GetPixel(250, 50).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(50, 50).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(125, 50).ToArgb());
                Assert.Equal(0, image.GetPixel(175, 50).A);
            }
        }

        [Fact]
        public void ArcAfterACurveStartsAtTheCurrentPoint()
        {
            XmlDocument doc = Load(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 200 200\">" +
                "<path d=\"M 20 100 C 20 50 80 50 80 100 A 30 30 0 0 0 140 100\" fill=\"none\" stroke=\"black\" stroke-width=\"4\"/></svg>");
            // The curve ends at (80,100), and the arc of radius 30 to (140,100) is then a half
            // circle about (110,100). With sweep 0, AddToPath runs it from angle π down to 0, so
            // its midpoint is (110,130), which a stroke 4 wide covers at y 129.
            using (Bitmap image = new SVGImage(doc).Render(200, 200))
            {
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(110, 129).ToArgb());
                // (80,140) is 50 from (110,100), off the arc, and below the curve, which stays
                // above y 100.
                Assert.Equal(0, image.GetPixel(80, 140).A);
            }
        }

        /// <summary>
        /// Over a width of 200, the stops fall at x 50 (red), 100 (lime) and 150 (blue). The middle
        /// stop is written as 0.5 rather than a percent, and the middle check allows a small
        /// tolerance for colour rounding.
        /// </summary>
        [Fact]
        public void LinearGradientRunsAlongItsLineThroughEveryStop()
        {
            // The default line runs left to right; before the first stop and after the last the
            // end colours hold.
            XmlDocument doc = Load(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 200 100\"><defs>" +
                "<linearGradient id=\"g\"><stop offset=\"25%\" stop-color=\"red\"/><stop offset=\"0.5\" stop-color=\"lime\"/><stop offset=\"75%\" stop-color=\"blue\"/></linearGradient>" +
                "</defs><rect x=\"0\" y=\"0\" width=\"200\" height=\"100\" fill=\"url(#g)\"/></svg>");
            using (Bitmap image = new SVGImage(doc).Render(200, 100))
            {
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(20, 10).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(20, 90).ToArgb());
                Color middle = image.GetPixel(100, 50);
                Assert.True(middle.G > 240 && middle.R < 15 && middle.B < 15, middle.ToString());
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(180, 10).ToArgb());
            }
        }

        [Fact]
        public void LineAndRelativePathCommandsAreDrawn()
        {
            XmlDocument doc = Load(
                "<svg xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 200 100\">" +
                "<path d=\"M 10 10 H 40 V 40 h -30 Z m 0 50 h 30 v 30 h -30 Z\" fill=\"red\"/>" +
                "<path d=\"M 60 30 c 0 -20 40 -20 40 0 a 20 20 0 0 1 -40 0\" fill=\"blue\"/></svg>");
            // The relative m after Z moves 50 down from (10,10), which places the second square at
            // 10..40 by 60..90.
            using (Bitmap image = new SVGImage(doc).Render(200, 100))
            {
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(25, 25).ToArgb());
                // After Z the current point is back where the figure began.
                Assert.Equal(Color.Red.ToArgb(), image.GetPixel(25, 75).ToArgb());
                // The cubic from (60,30) to (100,30) rises to y 15 at its midpoint. The arc back
                // to (60,30), with sweep 1, has its centre at (80,30) and bottoms out at (80,50),
                // so (80,20) and (80,45) both fall inside the fill.
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(80, 20).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(80, 45).ToArgb());
                Assert.Equal(0, image.GetPixel(110, 30).A);
            }
        }
    }
}
