/*
 * Writes a chart SVG into a fresh temporary folder, runs SvgConverter on it and inspects the
 * output file's format, size, pixels and bytes, or the returned status string. Each test instance
 * gets its own folder, and Dispose removes it again.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace SvgRendererLibrary.Tests
{
    public class SvgConverterTests : IDisposable
    {
        /// <summary>
        /// The CSS comment and the double space in ".axis  text" exercise the comment stripping and
        /// the whitespace collapsing in StyleSheet. The second bar sets fill three ways: class,
        /// attribute and style.
        /// </summary>
        private const string Chart =
            "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"200\" height=\"100\" viewBox=\"0 0 200 100\">" +
            "<style><![CDATA[ .bar { fill: #3366cc; } /* bars */ .axis  text { font-size: 20px; fill: #ff0000; } ]]></style>" +
            "<rect x=\"0\" y=\"0\" width=\"200\" height=\"100\" fill=\"white\"/>" +
            "<rect class=\"bar\" x=\"10\" y=\"40\" width=\"30\" height=\"60\"/>" +
            "<rect class=\"bar\" x=\"50\" y=\"40\" width=\"30\" height=\"60\" style=\"fill: #000000\" fill=\"#00ff00\"/>" +
            "<path d=\"M 150 50 L 150 0 A 50 50 0 0 1 200 50 Z\" fill=\"#dc3912\"/>" +
            "<g class=\"axis\"><text x=\"90\" y=\"100\">WWW</text></g>" +
            "</svg>";

        /// <summary>
        /// xUnit builds a new instance for each test, so this random name keeps the tests' files
        /// apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public SvgConverterTests()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "chart.svg"), Chart);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The argument order is source, destination, format, height, width, the same as the
        /// example program's command line.
        /// </summary>
        private string Convert(string format, string height, string width, string source = "chart.svg")
        {
            return new SvgConverter().ConvertSvgImage(Path.Combine(dir, source), Path.Combine(dir, "out"), format, height, width);
        }

        private Bitmap Output()
        {
            // Reading the bytes first leaves no handle on the file, so Dispose can delete the
            // folder.
            return new Bitmap(new MemoryStream(File.ReadAllBytes(Path.Combine(dir, "out"))));
        }

        [Fact]
        public void PngIsDrawnAtTheGivenSizeWithTheShapesColours()
        {
            // A height of 200 and a width of 400 scale the 200 by 100 viewBox by 2. Pixel (50,140)
            // is user point (25,70) in bar one, and (130,140) is (65,70) in bar two.
            Assert.Equal("true", Convert("png", "200", "400"));
            using (Bitmap png = Output())
            {
                Assert.Equal(ImageFormat.Png.Guid, png.RawFormat.Guid);
                Assert.Equal(new Size(400, 200), png.Size);
                // The class rule fills the first bar; the style attribute wins over fill and the class.
                Assert.Equal(Color.FromArgb(0x33, 0x66, 0xcc).ToArgb(), png.GetPixel(50, 140).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), png.GetPixel(130, 140).ToArgb());
                // The pie slice fills the quarter disc between its two edges and nothing past its arc.
                Assert.Equal(Color.FromArgb(0xdc, 0x39, 0x12).ToArgb(), png.GetPixel(320, 80).ToArgb());
                Assert.Equal(Color.White.ToArgb(), png.GetPixel(390, 10).ToArgb());
                Assert.Equal(Color.White.ToArgb(), png.GetPixel(280, 80).ToArgb());
            }
        }

        [Fact]
        public void TextTakesTheStyleSheetRuleOfItsGroupsClass()
        {
            Convert("png", "100", "200");
            int red = 0;
            using (Bitmap png = Output())
            {
                // The text's baseline is at y 100 with a 20px font, so its glyphs fall in this
                // box. Counting more than 20 red pixels allows for antialiased edges.
                for (int x = 90; x < 150; x++)
                    for (int y = 75; y < 100; y++)
                    {
                        Color c = png.GetPixel(x, y);
                        if (c.R > 200 && c.G < 100 && c.B < 100) red++;
                    }
            }
            Assert.True(red > 20, "red text pixels: " + red);
        }

        [Theory]
        [InlineData("jpeg")]
        [InlineData("gif")]
        public void JpegAndGifAreWrittenInTheirFormat(string format)
        {
            // The format word is "jpeg", not the enum name Jpg.
            Assert.Equal("true", Convert(format, "100", "200"));
            using (Bitmap image = Output())
            {
                Assert.Equal(format == "gif" ? ImageFormat.Gif.Guid : ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
            }
        }

        [Fact]
        public void SizesThatDoNotParseGive960By720()
        {
            Assert.Equal("true", Convert("png", "tall", "200"));
            using (Bitmap png = Output())
            {
                Assert.Equal(new Size(960, 720), png.Size);
            }
        }

        [Fact]
        public void AnOlderLongerOutputFileIsReplacedWhole()
        {
            // A 1 MiB block of zeros is written first. If the PNG were written over it without
            // truncating, the file would end in zeros.
            File.WriteAllBytes(Path.Combine(dir, "out"), new byte[1 << 20]);
            Assert.Equal("true", Convert("png", "100", "200"));
            byte[] png = File.ReadAllBytes(Path.Combine(dir, "out"));
            // The file ends with the PNG's last chunk, IEND, and its check bytes.
            Assert.Equal(new byte[] { 0x49, 0x45, 0x4e, 0x44, 0xae, 0x42, 0x60, 0x82 }, png.Skip(png.Length - 8));
        }

        [Fact]
        public void SvgCopiesTheSourceFile()
        {
            Assert.Equal("true", Convert("svg", "100", "200"));
            Assert.Equal(Chart, File.ReadAllText(Path.Combine(dir, "out")));
        }

        [Fact]
        public void MetafileFormatRunsToTrue()
        {
            // Under Mono libgdiplus records no bytes; the drawing code runs all the same.
            Assert.Equal("true", Convert("emf", "100", "200"));
        }

        [Fact]
        public void MalformedSvgGivesFalseWithTheMessage()
        {
            File.WriteAllText(Path.Combine(dir, "bad.svg"), "<svg xmlns=\"http://www.w3.org/2000/svg\"><rect>");
            // The rect is never closed, so the XML cannot parse. The error is expected back as a
            // string, not thrown.
            Assert.StartsWith("false | ", Convert("png", "100", "200", "bad.svg"));
        }
    }
}
