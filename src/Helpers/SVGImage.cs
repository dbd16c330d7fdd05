/*
 * Renders an SVG XML document with System.Drawing. The root viewBox is mapped onto a target width
 * and height, then the element tree is walked recursively, and shapes, text runs, embedded images,
 * symbols and group references are drawn on a Graphics. Output goes to a raster bitmap (PNG, JPEG,
 * GIF) or to a metafile written to a stream, or a Bitmap is handed back to the caller. A document
 * must be loaded first, through the XmlDocument constructor, ConvertImage or Render(width, height,
 * doc), because that sets svgDoc, the svg prefix, the style sheet and svgRoot, which all drawing
 * reads. Most drawing helpers catch their own exceptions into errorList, and ConvertImage turns
 * that list into its return message.
 */
using SvgRendererLibrary.Helpers;
using SvgRendererLibrary.Helpers.Styles;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace SvgRendererLibrary.Helpers
{
    /// <summary>
    /// Summary description for SVGImage.
    /// </summary>
    public class SVGImage : IDisposable
    {

        // Default Constructor
        public SVGImage()
        {
            // Leaves imageLoaded false, so RenderSVG draws nothing until ConvertImage or
            // Render(width, height, doc) supplies a document.
            this.imageFormat = GraphicFormat.Emf;
        }

        // Constructor used in Renderer.cs when invokating GDI Plus
        public SVGImage(XmlDocument doc)
        {
            this.imageFormat = GraphicFormat.Emf;
            this.svgDoc = doc;
            // The prefix svg is bound to the namespace of the root element, so XPath queries such
            // as /svg:svg match elements in whatever namespace the document uses.
            nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("svg", doc.DocumentElement.NamespaceURI);
            // InitImage has to run after nsmgr is set, because it builds the style sheet and finds
            // the root element through that manager.
            InitImage();
        }

        /// <summary>
        /// Height and Width are the output size in pixels read by ConvertToEmf and ConvertToBitmap;
        /// ConvertImage sets both before it renders, while both Render overloads take their own
        /// size arguments instead.
        /// </summary>
        public int Height { get; set; }

        public int Width { get; set; }

        // Defaults
        private const int IMAGE_WIDTH = 960;

        /// <summary>
        /// IMAGE_WIDTH and IMAGE_HEIGHT are the size that the shorter ConvertImage overload passes
        /// on to the five-argument version.
        /// </summary>
        private const int IMAGE_HEIGHT = 720;

        // Flag to deterine if a image file has been loaded
        private bool imageLoaded = false;

        /// <summary>
        /// Holds the loaded document. OnInit and Render(width, height, doc) replace it, and Dispose
        /// sets it to null.
        /// </summary>
        private XmlDocument svgDoc; 

        /// <summary>
        /// The root svg element. RenderSVG reads its viewBox, and the id lookups for clip paths,
        /// fills and use references run their XPath queries from this node.
        /// </summary>
        private XmlNode svgRoot;

        /// <summary>
        /// Rebuilt for every document, because a namespace manager is tied to the name table of the
        /// document it was created from.
        /// </summary>
        private XmlNamespaceManager nsmgr;

        /// <summary>
        /// Chooses the output path in RenderImage and the metafile type in ConvertToEmf. OnInit
        /// overwrites it on every ConvertImage call.
        /// </summary>
        private GraphicFormat imageFormat;

        /// <summary>
        /// Supplies each element's style through GetStyle, and the class rules that DrawText looks
        /// up by selector text. InitImage and Render(width, height, doc) rebuild it for every new
        /// document.
        /// </summary>
        private StyleSheet styleSheet = new StyleSheet();

        /// <summary>
        /// RenderSVG applies this to the Graphics first, and GetSmoothingMode falls back to it when
        /// shape-rendering has no recognised value.
        /// </summary>
        private SmoothingMode defaultSmoothingMode = SmoothingMode.AntiAlias;

        private TextRenderingHint defaultTextRenderingHint = TextRenderingHint.AntiAliasGridFit;

        /// <summary>
        /// Maps a clip-path id, without its leading #, to the integer rectangle read from the first
        /// rect inside that element. ClipGroup fills it on first use. It is cleared whenever a
        /// document is loaded, so a rectangle cached for one document is never applied to an id in
        /// the next.
        /// </summary>
        private Dictionary<string, Rectangle> clipGroups = new Dictionary<string, Rectangle>();

        /// <summary>
        /// Collects one exception message per line. ConvertImage resets it on each call and reports
        /// at most its first 60 characters.
        /// </summary>
        private StringBuilder errorList = new StringBuilder("");


        //////////////////////////////////////////////////////////////////
        // Open the SVG file, parse it as XML
        //    Unpack the namespace used for the SVG element names
        //    Initalize the image header
        private void OnInit(String filename, GraphicFormat format)
        {
            // The format is stored before the document is loaded, so that RenderImage later picks
            // the matching output path even though it receives only a stream.
            this.imageFormat = format;

            // Open the SVG file as an XML document
            svgDoc = new XmlDocument();
            svgDoc.XmlResolver = null; // no access to external schemas/DTD
            // The whole file is read into a string and parsed with LoadXml. A missing or malformed
            // file throws here, and ConvertImage's catch records the message.
            StreamReader stmread = File.OpenText(filename);
            String svgString = stmread.ReadToEnd();
            stmread.Close();
            svgDoc.LoadXml(svgString);

            // The namespace comes from the root element's literal xmlns attribute, so a root
            // element without that attribute throws a NullReferenceException here, which
            // ConvertImage records as an error.
            String svgNamespace = svgDoc.DocumentElement.Attributes["xmlns"].Value;

            // Create a namespace manager so we can read the SVG namespace
            nsmgr = new XmlNamespaceManager(svgDoc.NameTable);
            nsmgr.AddNamespace("svg", svgNamespace);          

            // Now kick off bitmap conversion
            InitImage();
        }

        // CleanUp
        private void Dispose(bool disposing)
        {
            // The class keeps no GDI+ objects in fields, so dropping the document reference is all
            // the cleanup there is.
            if (disposing)
            {
                if (svgDoc != null)
                {
                    svgDoc = null;
                }
            }
        }

        public void Dispose() // interface
        {
            // The class declares no finalizer, so this public method is the only caller of
            // Dispose(bool) and always passes true.
            Dispose(true);
        }

        // Called by the document constructor and by OnInit
        private void InitImage()
        {
            // Read the SVG style sheet
            styleSheet = new StyleSheet(svgDoc, nsmgr);
            // Cached clip rectangles are keyed by ids of the previous document, so they are
            // dropped before the new document is used.
            clipGroups.Clear();

            // Find the root SVG element
            svgRoot = svgDoc.SelectSingleNode("/svg:svg", nsmgr);
            
            // From here on RenderSVG no longer returns early. svgRoot is null when the root is not
            // an svg element in the bound namespace, and RenderSVG then throws when it reads the
            // viewBox.
            imageLoaded = true;
        }

        // Called externally if SVGImage is instantiated w/o parameters
        public string ConvertImage(string svgLocation, string outputFile, GraphicFormat imageFormat)
        {
           // Forwards to the overload below with the default 960 by 720 pixel size.
           return ConvertImage(svgLocation, outputFile, imageFormat, IMAGE_WIDTH, IMAGE_HEIGHT);
        }
        public string ConvertImage(string svgLocation, string outputFile, GraphicFormat imageFormat, int width, int height)
        {
            // The result is the string true on success. Otherwise it is false | followed by the
            // collected messages cut to 60 characters: 100 characters of messages become the first
            // 60, and 20 characters are kept whole.
            String retMsg = "true";
            // Reset on each call, so that messages from an earlier conversion on the same instance
            // are not reported again.
            errorList = new StringBuilder("");
            try
            {
                // Set before loading, because ConvertToEmf and ConvertToBitmap read the Width and
                // Height properties rather than arguments.
                this.Width = width;
                this.Height = height;

                // Convert the file and save it to the output file
                using (FileStream stream = File.OpenWrite(outputFile))
                {
                    // Runs after the output file is opened. If loading throws, the file exists but
                    // keeps its old bytes, because File.OpenWrite does not truncate and the
                    // SetLength(0) call below is never reached.
                    OnInit(svgLocation, imageFormat); // Initialize images
                    MemoryStream mstream = new MemoryStream();
                    // Rendering goes to memory first, so the output file receives bytes only after
                    // rendering finishes; the old file is emptied just before they are written.
                    RenderImage(mstream);
                    stream.SetLength(0);
                    mstream.WriteTo(stream);
                    stream.Close();
                    mstream.Close();
                }
            }
            catch (Exception e)
            {
                // Exceptions from loading and from ConvertToBitmap arrive here. ConvertToEmf and
                // most draw helpers record their own errors and return normally, so an output file
                // can still be written with some elements missing, and the return message then
                // starts with false.
                AddError(e);
            }
            if (errorList.Length > 0)
            {
                // Math.Min keeps ToString within range when fewer than 60 characters were
                // collected. AppendLine adds a newline after each message, and those newline
                // characters count toward the 60.
                retMsg = "false | " + errorList.ToString(0, Math.Min(errorList.Length, 60));
            }
            return retMsg;
        }

        // Storing Errors
        private void AddError(Exception ex)
        {
            // Keeps only the message text; the exception type and stack trace are dropped.
            errorList.AppendLine(ex.Message);
        }

        // Put things in motion here
        public void RenderImage(System.IO.Stream stream)
        {
            // JPEG, PNG and GIF go through a raster bitmap. Every other format, including Emf, Wmf
            // and Eps, is written as a metafile.
            if (this.imageFormat == GraphicFormat.Jpg || this.imageFormat == GraphicFormat.Png
                ||
                this.imageFormat == GraphicFormat.Gif)
            {
                ConvertToBitmap(stream);
            }
            else
            {
                ConvertToEmf(stream);
            }
        }

        // Generate EMF output file
        public void ConvertToEmf(System.IO.Stream stream)
        {
            try
            {
                // Unless the format happens to be EPS, we will default
                // to EMF Plus
                EmfType emftype = EmfType.EmfPlusOnly;
                // EmfPlusOnly is kept for Emf and for any format not tested here. Wmf produces a
                // dual EMF+ and EMF record stream, and Eps produces plain EMF records only.
                if (imageFormat == GraphicFormat.Emf)
                {
                    emftype = EmfType.EmfPlusOnly;
                }
                else if (imageFormat == GraphicFormat.Wmf)
                {
                    emftype = EmfType.EmfPlusDual;
                }
                else if (imageFormat == GraphicFormat.Eps)
                {
                    emftype = EmfType.EmfOnly;
                }

                // Create the EMF Image
                Bitmap bmp = new Bitmap(10, 10);
                // The small bitmap exists only to supply a reference device context for the
                // Metafile constructor. The metafile frame itself is Width by Height pixels, taken
                // from sz.
                Graphics g = Graphics.FromImage(bmp);
                Metafile metafile = null;
                IntPtr ipHdc = g.GetHdc();
                Rectangle sz = new Rectangle(new Point(0, 0), new Size(Width, Height));
                // The HDC is released in finally, even when the Metafile constructor throws,
                // because a Graphics cannot draw or be disposed cleanly while its HDC is still
                // held.
                try
                {
                    metafile = new Metafile(stream, ipHdc, sz, MetafileFrameUnit.Pixel, emftype);
                }
                finally
                {
                    g.ReleaseHdc(ipHdc);
                }

                if (g != null) g.Dispose();

                // Drawing through a Graphics created from the metafile records commands into the
                // target stream. The records are completed when gfx and the metafile are disposed,
                // so both disposals must happen before the caller copies the memory stream to the
                // file.
                Graphics gfx = Graphics.FromImage(metafile);

                // Factors of 1 map the viewBox onto exactly Width by Height pixels.
                RenderSVG(gfx, Width, Height, 1.0f, 1.0f);

                if (gfx != null) gfx.Dispose();
                if (metafile != null) metafile.Dispose();
                if (bmp != null) bmp.Dispose();
            }
            catch (Exception e)
            {
                AddError(e);
            }
        }

        // Generate Bitmap output file
        public void ConvertToBitmap(System.IO.Stream stream)
        {

            // Png is also the fallback when this method is called directly with a metafile format.
            ImageFormat imf = ImageFormat.Png; // default for all else.

            if (this.imageFormat == GraphicFormat.Png)
            {
                imf = ImageFormat.Png;
            }
            else if (this.imageFormat == GraphicFormat.Jpg)
            {
                imf = ImageFormat.Jpeg;
            }
            else if (this.imageFormat == GraphicFormat.Gif)
            {
                imf = ImageFormat.Gif;
            }
           
            // A new Bitmap starts fully transparent. PNG and GIF output can keep that
            // transparency, while JPEG has no alpha channel.
            Bitmap image = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(image);
            RenderSVG(g, Width, Height, 1.0f, 1.0f);

            // Save the image
            image.Save(stream, imf);

            // Nothing in this method catches exceptions, so a failure while rendering or saving
            // goes straight to ConvertImage's catch.
            if (g != null) g.Dispose();
            if (image != null) image.Dispose();
        }

        /// <summary>
        /// Draws the document that is already loaded at the given size, and the caller owns and
        /// disposes the returned Bitmap. With no document loaded, RenderSVG returns at once and the
        /// bitmap comes back blank.
        /// </summary>
        public Bitmap Render(int width, int height)
        {
            Bitmap image = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(image);
            RenderSVG(g, width, height, 1.0f, 1.0f);
            if (g != null) g.Dispose();
            return image;
        }

        // Render from SVG to GDI+
        public Bitmap Render(int width, int height, XmlDocument doc)
        {
            // Only this overload takes the lock, so it serialises calls of this overload on one
            // instance. The other entry points read and write the same fields without it.
            lock (this) // may not be necessary but we're defensive when interacting with Lotus
            {
                // SVGImage now accepts an XML document instead of a file name
                svgDoc = doc;
                // Unlike OnInit, this path takes the namespace from NamespaceURI, so a root
                // element that gets its namespace without a literal xmlns attribute still binds
                // the svg prefix.
                nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("svg", doc.DocumentElement.NamespaceURI);
                clipGroups.Clear();
            
                // Read the SVG style sheet
                styleSheet = new StyleSheet(svgDoc, nsmgr);

                // Find the root SVG element
                svgRoot = svgDoc.SelectSingleNode("/svg:svg", nsmgr);
                // These are the same steps as InitImage, done inline. The document stays loaded
                // afterwards, so later calls to Render(width, height) draw it again.
                imageLoaded = true;

                Bitmap image = new Bitmap(width, height);
                Graphics g = Graphics.FromImage(image);
                RenderSVG(g, width, height, 1.0f, 1.0f);

                if (g != null) g.Dispose();

                // The Graphics has already been disposed, and the caller owns the returned Bitmap.
                return image;
            }
        }


        // Parse SVG and render for GDI
        public void RenderSVG(Graphics objGraphics, int width, int height, float factorX = 1f, float factorY=1f)
        {
            // Returns without touching the Graphics when no document has been loaded.
            if (!imageLoaded)
                return;

            // Set the viewport
            String viewBox = svgRoot.Attributes.GetNamedItem("viewBox").Value;
            // Split() with no arguments splits on whitespace only, so the viewBox must be four
            // space-separated numbers. The numbers are parsed with the thread's current culture.
            String[] viewBoxValues = viewBox.Split();
            float vx = float.Parse(viewBoxValues[0]);
            float vy = float.Parse(viewBoxValues[1]);
            float vw = float.Parse(viewBoxValues[2]);
            float vh = float.Parse(viewBoxValues[3]);

            // Example: a viewBox of 0 0 480 360 drawn at 960 by 720 gives sx = sy = 2, so user
            // unit 10 lands on pixel 20. The two axes scale independently, so a target with a
            // different shape stretches the drawing.
            float sx = (width * factorX) / vw;
            float sy = (height * factorY) / vh;

            objGraphics.SmoothingMode = defaultSmoothingMode;
            objGraphics.TextRenderingHint = defaultTextRenderingHint;
            // Each call prepends, so a point is first shifted by -vx, -vy and then scaled. With a
            // viewBox starting at 100 100, the user point (100, 100) lands on pixel (0, 0).
            objGraphics.ScaleTransform(sx, sy);
            objGraphics.TranslateTransform(-vx, -vy);

            // The recursion starts at the root with no inherited parent style.
            Render(objGraphics, svgRoot, null);
        }

        /// <summary>
        /// Walks the direct children of containerNode in document order, so later siblings paint
        /// over earlier ones. Each element's style is built from a clone of the container's style
        /// sheet entry, then the inherited parentStyle, then the element's own entry, applied in
        /// that order. Only g recurses through this method. Other element names are sent to the
        /// draw helpers, and names not listed in the switch are skipped without an error.
        /// </summary>
        public void Render(Graphics objGraphics, XmlNode containerNode, StyleDictionary parentStyle)
        {
            float x = 0f;
            float y = 0f;
            float w = 0f;
            float h = 0f;
            GraphicsPath gp = null;
            XmlNode childNode = containerNode.FirstChild;
            StyleDictionary style;
            StyleDictionary containerStyle = styleSheet.GetStyle(containerNode);
            String href = string.Empty;

            // Text hinting is reset for every container. It is the same value as
            // defaultTextRenderingHint, which RenderSVG set on the root.
            objGraphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

            while (childNode != null)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    // The clone stops properties applied for one child from changing the container
                    // style that the next sibling starts from.
                    style = containerStyle.Clone();
                    if (parentStyle != null) style.Apply(parentStyle);
                    style.Apply(styleSheet.GetStyle(childNode));                   

                    // Only process nodes when the 'visibility' property isn't 'hidden' and the 'display' proprety is not 'none'.
                    if (style["visibility"] != "hidden" && style["display"] != "none")
                    {
                        // The switch compares the qualified Name, so an element written with a
                        // prefix such as svg:rect does not match any case.
                        switch (childNode.Name)
                        {
                            case "g":                                
                                // The merged style of the g becomes parentStyle for its children,
                                // which carries inherited properties down the recursion.
                                Render(objGraphics, childNode, style);
                                
                            break;
                          
                            case "rect":
                                // rect gets its clip here. circle, ellipse, line, polyline,
                                // polygon and path set their clip inside their own helpers.
                                // ClipGroup may return null, which using accepts without a check.
                                using (ClipGroup(objGraphics, style))
                                {                                    
                                    DrawRect(objGraphics, style);
                                }
                                break;

                            case "circle":
                                DrawCircle(objGraphics, style);
                                break;

                            case "ellipse":
                                DrawEllipse(objGraphics, style);
                                break;

                            case "polyline":
                                objGraphics.SmoothingMode = GetSmoothingMode(style);
                                gp = new GraphicsPath();
                                // Geometry attributes such as points are read from the merged
                                // style, just like presentation properties. Passing false leaves
                                // the polyline open, and DrawPolyLine only strokes it.
                                gp.AddLines(GetPoints(style["points"], false));
                                DrawPolyLine(gp, style, objGraphics);
                                break;

                            case "polygon":
                                objGraphics.SmoothingMode = GetSmoothingMode(style);
                                gp = new GraphicsPath();
                                gp.AddLines(GetPoints(style["points"], true));
                                // The polygon passes true, so its first point is repeated at the
                                // end. It goes through DrawPath, so unlike a polyline it is filled
                                // as well as stroked.
                                DrawPath(gp, style, objGraphics);
                                break;

                            case "path":
                                objGraphics.SmoothingMode = GetSmoothingMode(style);
                                // BuildPath returns a new GraphicsPath, and DrawPath disposes it
                                // after drawing, so gp is not used again.
                                gp = BuildPath(style["d"]);
                                DrawPath(gp, style, objGraphics);
                                break;

                            case "line":
                                DrawLine(objGraphics, style);
                                break;

                            case "text":
                                // The text node is passed along with the style, because DrawText
                                // walks its text and tspan children itself.
                                DrawText(childNode, style, objGraphics);
                                break;

                            case "image":
                                objGraphics.SmoothingMode = GetSmoothingMode(style);
                                try
                                {
                                    // Only the xlink-namespaced href is read, so an image with an
                                    // href attribute in no namespace is skipped.
                                    href = GetHref(childNode);
                                    if (href != string.Empty)
                                    {
                                        // LoadImage decodes only data: URIs with base64 content.
                                        // For any other href GetURIStream returns null,
                                        // Image.FromStream throws, and the empty catch below skips
                                        // the image without adding to errorList.
                                        Image objImage = LoadImage(href);
                                        if (objImage != null)
                                        {
                                            x = float.Parse(style["x"]);
                                            y = float.Parse(style["y"]);
                                            w = float.Parse(style["width"]);
                                            h = float.Parse(style["height"]);
                                            objGraphics.DrawImage(objImage, x, y, w, h);
                                            objImage.Dispose();
                                        }
                                    }
                                }
                                catch 
                                {
                                    // Do nothing
                                }
                                break;

                            case "use":
                                objGraphics.SmoothingMode = GetSmoothingMode(style);
                                href = GetHref(childNode);
                                if (href != string.Empty)
                                {
                                    XmlNode node = GetNodeByURI(href);
                                    if (node != null)
                                    {
                                        // A use element resolves only a local #id reference, and
                                        // only symbol and g targets are drawn. Any other target
                                        // element is ignored.
                                        switch (node.Name)
                                        {
                                            case "symbol":
                                                DrawSymbol(node, style, objGraphics);
                                                break;

                                            case "g":
                                                DrawGroup(node, style, objGraphics);
                                                break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }

                childNode = childNode.NextSibling;
            }
        }


        /// <summary>
        /// Drawing and converting "ellipse" to gdi.
        /// </summary>
        /// <param name="objGraphics">Converted result is placed from this argument.</param>
        /// <param name="style">Style specified to SVG tag</param>
        private void DrawEllipse(Graphics objGraphics, StyleDictionary style)
        {
            // Any parse failure, such as a missing rx, is recorded through AddError, and the
            // ellipse is skipped while the following siblings still render.
            try
            {
                using (ClipGroup(objGraphics, style))
                {
                    objGraphics.SmoothingMode = GetSmoothingMode(style);

                    float cx = float.Parse(style["cx"]);
                    float cy = float.Parse(style["cy"]);
                    float rx = float.Parse(style["rx"]);
                    float ry = float.Parse(style["ry"]);

                    // Converts centre and radii into a GDI+ bounding box: cx 50, cy 40, rx 30, ry
                    // 10 give a box at (20, 30) that is 60 wide and 20 high.
                    RectangleF rect = new RectangleF(cx - rx, cy - ry, rx * 2, ry * 2);

                    // The bounds are passed so that a gradient or pattern fill is sized to the
                    // shape. The fill is painted before the stroke, so the outline stays on top.
                    Brush brushFill = GetFillBrush(style, rect);
                    Pen penStroke = GetStrokePen(style);
                    if (brushFill != null)
                    {
                        objGraphics.FillEllipse(brushFill, rect);
                        brushFill.Dispose();
                    }
                    if (penStroke != null)
                    {
                        objGraphics.DrawEllipse(penStroke, rect);
                        penStroke.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                AddError(e);
            }
        }

        /// <summary>
        /// Drawing and converting "circle" to gdi.
        /// </summary>
        /// <param name="objGraphics">Converted result is placed from this argument.</param>
        /// <param name="style">Style specified to SVG tag</param>
        private void DrawCircle(Graphics objGraphics, StyleDictionary style)
        {
            try
            {
                using (ClipGroup(objGraphics, style))
                {
                    objGraphics.SmoothingMode = GetSmoothingMode(style);

                    float cx = float.Parse(style["cx"]);
                    float cy = float.Parse(style["cy"]);
                    // A circle is drawn as an ellipse with rx = ry = r: r 5 at centre (10, 10)
                    // gives a 10 by 10 box at (5, 5).
                    float r = float.Parse(style["r"]);
                    float rx = r;
                    float ry = r;

                    RectangleF rect = new RectangleF(cx - rx, cy - ry, rx * 2, ry * 2);

                    Brush brushFill = GetFillBrush(style, rect);
                    Pen penStroke = GetStrokePen(style);
                    if (brushFill != null)
                    {
                        objGraphics.FillEllipse(brushFill, rect);
                        brushFill.Dispose();
                    }
                    if (penStroke != null)
                    {
                        objGraphics.DrawEllipse(penStroke, rect);
                        penStroke.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                AddError(e);
            }
        }


        /// <summary>
        /// Drawing and converting "line" to gdi.
        /// </summary>
        /// <param name="objGraphics">Converted result is placed from this argument.</param>
        /// <param name="style">Style specified to SVG tag</param>
        private void DrawLine(Graphics objGraphics, StyleDictionary style)
        {
            try
            {
                using (ClipGroup(objGraphics, style))
                {
                    objGraphics.SmoothingMode = GetSmoothingMode(style);

                    bool isGridLine = IsGridLine(style);
                    // GetStrokePen returns null for stroke none or a zero width. In that case
                    // nothing is drawn and the coordinates are never parsed, so missing x1 to y2
                    // go unnoticed.
                    Pen penStroke = GetStrokePen(style);
                    if (penStroke != null)
                    {
                        float x1 = float.Parse(style["x1"]);
                        float x2 = float.Parse(style["x2"]);
                        float y1 = float.Parse(style["y1"]);
                        float y2 = float.Parse(style["y2"]);

                        // When rendering an Excel chart, the grid line with the style "stroke-dasharray:36 18" 
                        //  and "opacity:.5" needs to be thinner to match what is seen in Excel.
                        // In .NET, this style is typically rendered as a hairline. In Emf mode, Print Screen and SVGImage
                        // -> .NET rendering is also applied, so we need a hack to adjust it into a thinner line.
                        if ((ClassicMode) && isGridLine)
                        {
                            Brush b = new HatchBrush(HatchStyle.Percent20, penStroke.Color, Color.Transparent);
                            
                            Pen winPen = new Pen(b, 0.25f);

                            objGraphics.DrawLine(winPen, x1, y1, x2, y2);
                        }
                        else
                        {
                            objGraphics.DrawLine(penStroke, x1, y1, x2, y2);
                        }
                        
                        penStroke.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                AddError(e);
            }
        }

        /// <summary>
        /// Checking to see if the element is a gridline.
        /// </summary>
        /// <param name="style">Style specified to SVG tag</param>
        private bool IsGridLine(StyleDictionary style)
        {
            // A line counts as a grid line only when its stroke is not none, it has a dash
            // pattern, and its effective opacity is exactly 0.5. When stroke-opacity is present it
            // replaces opacity instead of multiplying with it.
            string strStroke = style["stroke"];
            if (strStroke != "none")
            {
                string strPattern = style["stroke-dasharray"];
                // Excel uses "stroke-opacity" attribute instead of "opacity" for
                //  this gridline it seems.
                string strStrokeOpacity = style["stroke-opacity"];
                string strOpacity = style["opacity"];
                float opacity = 1.0f;
                if (strOpacity != string.Empty)
                {
                    opacity = float.Parse(strOpacity);
                }

                if (strStrokeOpacity != string.Empty)
                {
                    // Overrides opacity
                    opacity = float.Parse(strStrokeOpacity);
                }

                bool bHasDash = false;
                bool bHasOpacity = false;

                if (strPattern != string.Empty && strPattern != "none") bHasDash = true;
                // The comparison is exact: 0.5 and .5 both parse to exactly 0.5, while 0.49 does
                // not count.
                if (opacity == 0.5) bHasOpacity = true;
                // & evaluates both sides, but both are plain flags already computed, so the result
                // is the same as with &&.
                if (bHasDash & bHasOpacity) return true;
            }
            return false;
        }

        /// <summary>
        /// Drawing and converting "rect" to gdi.
        /// </summary>
        /// <param name="objGraphics">Converted result is placed from this argument.</param>
        /// <param name="style">Style specified to SVG tag</param>
        private void DrawRect(Graphics objGraphics, StyleDictionary style)
        {
            try
            {
                Brush brushFill = null;
                Pen penStroke = null;
                GraphicsPath gp = null;
                RectangleF rect;
                float x = 0f, y = 0f, rx = 0f, ry = 0f, w = 0f, h = 0f;

                // Width and height are parsed first, so a zero or negative size returns before
                // anything else is read, and nothing is drawn.
                w = float.Parse(style["width"]);
                h = float.Parse(style["height"]);

                // Nothing to see here!
                if (w <= 0f || h <= 0f)
                {
                    return;
                }

                objGraphics.SmoothingMode = GetSmoothingMode(style);

                // A rounded outline is built when either radius attribute is present. Otherwise a
                // plain rectangle is filled and stroked directly.
                if (style["rx"] != string.Empty || style["ry"] != string.Empty)
                {
                    rx = 0f;
                    ry = 0f;

                    x = float.Parse(style["x"]);
                    y = float.Parse(style["y"]);

                    if (style["rx"] != string.Empty) rx = float.Parse(style["rx"]);
                    if (style["ry"] != string.Empty) ry = float.Parse(style["ry"]);
                    // Each given radius is clamped to half of its side before a missing radius
                    // copies the other. Example: a 100 by 40 rectangle with rx 30 and ry 30 keeps
                    // rx at 30 and clamps ry to 20.
                    if (rx > w / 2) rx = w / 2;
                    if (ry > h / 2) ry = h / 2;
                    if (style["rx"] == string.Empty) rx = ry;
                    if (style["ry"] == string.Empty) ry = rx;

                    float xRightArc = x + w;
                    float yBottomArc = y + h;

                    // The outline runs clockwise from the top-left corner. Each 90 degree corner
                    // arc is drawn in a 2rx by 2ry box placed in that corner, and straight edges
                    // join the arcs. AddArc measures angles clockwise from the positive x axis, so
                    // 180 to 270 is the top-left quarter.
                    gp = new GraphicsPath();
                    gp.AddArc(x, y, rx * 2, ry * 2, 180, 90);
                    gp.AddLine(x + rx, y, xRightArc - rx, y);
                    gp.AddArc(xRightArc - rx * 2, y, rx * 2, ry * 2, 270, 90);
                    gp.AddLine(xRightArc, y + ry, xRightArc, yBottomArc - ry);
                    gp.AddArc(xRightArc - rx * 2, yBottomArc - ry * 2, rx * 2, ry * 2, 0, 90);
                    gp.AddLine(xRightArc - rx, yBottomArc, x + rx, yBottomArc);
                    gp.AddArc(x, yBottomArc - ry * 2, rx * 2, ry * 2, 90, 90);
                    gp.AddLine(x, yBottomArc - ry, x, y + ry);

                    // DrawPath applies fill-rule, clipping, fill and stroke, then disposes the
                    // path.
                    DrawPath(gp, style, objGraphics);
                }
                else
                {
                    rect = new RectangleF(float.Parse(style["x"]), float.Parse(style["y"]), w, h);
                    brushFill = GetFillBrush(style, rect);
                    penStroke = GetStrokePen(style);
                    if (brushFill != null)
                    {
                        objGraphics.FillRectangle(brushFill, rect);
                        brushFill.Dispose();
                    }
                    if (penStroke != null)
                    {
                        objGraphics.DrawRectangle(penStroke, rect.X, rect.Y, rect.Width, rect.Height);
                        penStroke.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                AddError(e);
            }
        }

        /// <summary>
        /// Setting to clip for the node.
        /// </summary>
        /// <param name="objGraphics">Converted result is placed from this argument.</param>
        /// <param name="style">Style specified to SVG tag</param>
        public ScopeGuard ClipGroup(Graphics objGraphics, StyleDictionary style)
        {

            // The clip in effect before this call is captured, so that the returned guard can
            // restore it when the caller's using block ends.
            Region oldClip = objGraphics.Clip;
            Region newClip = null;

            if (!String.IsNullOrEmpty(style["clip-path"]))
            {
                String uri = style["clip-path"];
                
                if (uri.StartsWith("url("))
                {
                    // The text between "url(" and ")" is "#id".
                    String clipGroupName = uri.Substring(4).Split(')')[0].Trim();
                    // Example: url(#plotArea) yields clipGroupName #plotArea, and the cache key
                    // plotArea without the #.
                    if (clipGroupName.StartsWith("#"))
                    {
                        Rectangle rect;

                        // Clip rectangles are cached by id until another document is loaded.
                        if (clipGroups.ContainsKey(clipGroupName.Substring(1)))
                        {
                            rect = clipGroups[clipGroupName.Substring(1)];                         

                            newClip = new Region(rect);                            

                            objGraphics.Clip = newClip;
                        }
                        else
                        {
                            var clipGroupXPath = "//*[@id=\"" + clipGroupName.Substring(1) + "\"]";
                            var clipDeclsNode = svgRoot.SelectSingleNode(clipGroupXPath);

                            // A fresh dictionary reads only the clip rect's own attributes,
                            // without any inherited style.
                            StyleDictionary styles = new StyleDictionary();


                            // Otherwise, call this as usual
                            foreach (XmlNode childNode in clipDeclsNode.ChildNodes)
                            {
                                // Only the first rect child defines the clip. Its x, y, width and
                                // height go through int.Parse, so fractional values throw. When no
                                // rect child exists, nothing is cached and no clip is set.
                                if (childNode.Name == "rect")
                                {
                                    styles.ApplyAttributes(childNode);

                                    int x = int.Parse(styles["x"]);
                                    int y = int.Parse(styles["y"]);
                                    int width = int.Parse(styles["width"]);
                                    int height = int.Parse(styles["height"]);

                                    rect = new Rectangle(x, y, width, height);

                                    // The cache check above guarantees the key is absent, and the
                                    // break stops a second rect from being added under the same
                                    // key.
                                    clipGroups.Add(clipGroupName.Substring(1), rect);

                                    newClip = new Region(rect);

                                    objGraphics.Clip = newClip;

                                    break;
                                }
                            }
                        }

                        // The guard puts back the original clip and disposes the new region. It is
                        // also returned when no rect was found, and then it only reassigns the
                        // clip that was already there.
                        return new ScopeGuard(() =>
                            {
                                objGraphics.Clip = oldClip;
                                if (newClip != null) newClip.Dispose();
                            });
                    }
                }
            }

            // Returns null when clip-path is absent or is not a url(#id) reference, and the
            // Graphics clip is left unchanged.
            return null;
        }

        /// <summary>
        /// Drawing and converting "polyline" to gdi.
        /// </summary>
        /// <param name="path">GraphicsPath converted by converting "polyline".</param>
        /// <param name="objGraphics">Converted result is placed from this argument.</param>
        /// <param name="style">Style specified to SVG tag</param>
        public void DrawPolyLine(GraphicsPath path, StyleDictionary style, Graphics objGraphics)
        {
            // Only strokes the path, so a polyline is never filled here, whatever its fill
            // property. The path is disposed after drawing, so callers must not reuse it.
            if (path != null)
            {
                using (ClipGroup(objGraphics, style))
                {
                    Pen penStroke = GetStrokePen(style);
                    if (penStroke != null)
                    {
                        objGraphics.DrawPath(penStroke, path);
                        penStroke.Dispose();
                    }
                    path.Dispose();
                }
            }
        }

        /// <summary>
        /// Drawing and converting "path" to gdi.
        /// </summary>
        /// <param name="path">GraphicsPath converted by converting "path".</param>
        /// <param name="objGraphics">Converted result is placed from this argument.</param>
        /// <param name="style">Style specified to SVG tag</param>
        public void DrawPath(GraphicsPath path, StyleDictionary style, Graphics objGraphics)
        {

            if (path != null)
            {
                // evenodd maps to the GDI+ Alternate mode. Every other value, including no
                // fill-rule at all, uses Winding, which is the nonzero rule.
                if (style["fill-rule"] == "evenodd")
                {
                    path.FillMode = FillMode.Alternate;
                }
                else
                {
                    path.FillMode = FillMode.Winding;
                }
                using (ClipGroup(objGraphics, style))
                {
                    Brush brushFill;
                    Pen penStroke;
                    RectangleF bounds = path.GetBounds();
                    // A path with no area, such as a horizontal or vertical line, gets no fill
                    // brush, and its stroke is still drawn.
                    if (bounds.Width > 0f && bounds.Height > 0f)
                    {
                        brushFill = GetFillBrush(style, bounds);
                        if (brushFill != null)
                        {
                            objGraphics.FillPath(brushFill, path);
                            brushFill.Dispose();
                        }
                    }
                    penStroke = GetStrokePen(style);
                    if (penStroke != null)
                    {
                        objGraphics.DrawPath(penStroke, path);
                        penStroke.Dispose();
                    }
                    // The path is disposed here, so each caller has to pass a newly built path.
                    path.Dispose();
                }
            }
        }

        /// <summary>
        /// converting a font height.
        /// </summary>
        /// <param name="style">Style specified to SVG tag</param>
        /// <returns>A font height is returned.</returns>
        public float FontHeight(StyleDictionary style)
        {

            // Parse font-size:valuepx
            string fontSize = style.GetItem("font-size", "12");
            // Only a px suffix is removed, so other units such as pt or em make float.Parse throw.
            // Example: 14px gives 14, and a missing font-size gives 12. The current culture
            // decides the decimal separator.
            if (fontSize.Contains("px"))
            {
                fontSize = fontSize.Replace("px", String.Empty);
            }
            return float.Parse(fontSize, System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat);
        }

        /// <summary>
        /// Drawing and converting "text" to gdi.
        /// </summary>
        /// <param name="textNode">XmlNode by reading "text" of SVG.</param>
        /// <param name="objGraphics">Converted result is placed from this argument.</param>
        /// <param name="style">Style specified to SVG tag</param>
        public void DrawText(XmlNode textNode, StyleDictionary style, Graphics objGraphics)
        {
            // The transform is cloned up front and restored in finally, so the translations and
            // rotation applied for rotated text do not carry over to later elements.
            Matrix originalMatrix = objGraphics.Transform == null ? null : objGraphics.Transform.Clone();
            try
            {
                // For every class name, the style sheet rule with the selector text .name text is
                // applied on top of the element's style.
                string classNames = style["class"].ToString();
                string[] classNameList = classNames.Split(new char[] { ' ' });
                if (classNameList.Length > 0)
                {
                    string stylePart = string.Empty;
                    foreach (string className in classNameList)
                    {
                        stylePart = styleSheet["." + className + " text"];
                        style.Apply(stylePart);
                    }
                }

                // x and y are the running pen position. Each text run advances x by its measured
                // width and writes it back into style, so consecutive runs and tspans continue
                // along the same line.
                float x = float.Parse(style["x"]);
                float y = float.Parse(style["y"]);
                SmoothingMode saveSmoothingMode = objGraphics.SmoothingMode;
                objGraphics.SmoothingMode = SmoothingMode.None;
                // Smoothing is switched off while glyphs are drawn and restored after the loop.
                // Children other than tspan are drawn as text runs from their node Value.
                foreach (XmlNode childNode in textNode.ChildNodes)
                {
                    if (childNode.Name == "tspan")
                    {
                        // A tspan starts from a copy of the parent style at the current pen
                        // position. dy shifts its y: at y 100 with dy 14 the tspan starts at 114,
                        // and because the final x and y are read back, the next sibling also
                        // continues at 114.
                        StyleDictionary subStyle = style.Clone();
                        subStyle["x"] = x.ToString();
                        subStyle["y"] = y.ToString();
                        if (childNode.Attributes != null && childNode.Attributes["dy"] != null)
                        {
                            float newY = y + float.Parse(childNode.Attributes["dy"].Value);
                            subStyle["y"] = newY.ToString();
                        }
                        // The tspan's own style is applied last, so an absolute x or y on the
                        // tspan wins over the inherited pen position.
                        subStyle.Apply(styleSheet.GetStyle(childNode));
                        DrawText(childNode, subStyle, objGraphics);
                        x = float.Parse(subStyle["x"]);
                        y = float.Parse(subStyle["y"]);
                    }
                    else
                    {
                        // Called without bounds, because the text extent is not known until the
                        // string is measured.
                        Brush brushFill = GetFillBrush(style);
                        Pen penStroke = null;
                        if (style["stroke"] != string.Empty) penStroke = GetStrokePen(style);
                        if (brushFill != null || penStroke != null)
                        {
                            String nodeTextValue = childNode.Value.Trim();
                            float fSize = FontHeight(style);
                            // fPad is 12 percent of the font size and nudges the baseline and
                            // rotation pivot: a 20 px font gives 2.4 px.
                            float fPad = fSize * .12f;

                            FontStyle fStyle = FontStyle.Regular;
                            // The style flags combine with |=, so text that is italic, bold and
                            // underlined gets all three.
                            if (style["font-style"] == "italic") fStyle |= FontStyle.Italic;
                            if (style["font-weight"] != null && style["font-weight"].ToLower() == "bold") fStyle |= FontStyle.Bold;
                            if (style["text-decoration"].IndexOf("line-through") > -1) fStyle |= FontStyle.Strikeout;
                            if (style["text-decoration"].IndexOf("underline") > -1) fStyle |= FontStyle.Underline;


                            // font-family is a comma-separated list tried in order. destFont
                            // starts as the system default font, so that font is still used when
                            // no listed family can be created.
                            string styleOrFontList = style.GetItem("font-family", SystemFonts.DefaultFont.Name);
                            // Font family may be specified in multiple
                            // options, so we try them in order
                            string[] fontList = styleOrFontList.Split(new char[] { ',' });

                            // Set the Default font family and return to this
                            // if any of the specified values fail to create
                            Font destFont = new Font(
                                SystemFonts.DefaultFont.Name,
                                fSize,
                                fStyle,
                                GraphicsUnit.Pixel);

                            string fontFamily = String.Empty;

                            // Now determine the font family
                            foreach (string font in fontList)
                            {
                                try
                                {
                                    // Double quotes are trimmed from the ends of each item, so
                                    // "Arial" and Arial are treated the same. The loop stops at
                                    // the first family for which a Font can be created.
                                    fontFamily = font.Trim(new char[] { '"' });

                                    Font f = null;
                                    try
                                    {
                                        f = new Font(
                                     fontFamily.Trim(),
                                     fSize,
                                     fStyle,
                                     GraphicsUnit.Pixel);
                                        destFont.Dispose();
                                    }
                                    catch 
                                    {
                                        // When the requested style is not available, the family is
                                        // tried again with the first style it supports. If that
                                        // also throws, the outer empty catch moves on to the next
                                        // family.
                                        fStyle = GetAvailableFontStyles(fontFamily.Trim());
                                        f = new Font(
                                   fontFamily.Trim(),
                                   fSize,
                                   fStyle,
                                   GraphicsUnit.Pixel);
                                        destFont.Dispose();
                                    }

                                    destFont = f;

                                    // If we got here, it's presumed the font
                                    // family works -- exit the iteration
                                    break;
                                }
                                catch { }
                            }

                            // GenericTypographic drops the extra padding that DrawString adds by
                            // default, so MeasureString widths match the drawn glyphs closely
                            // enough to advance x.
                            StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic);
                            // text-anchor sets the horizontal alignment around x: middle centres
                            // the string on x, end makes the string end at x, and start or any
                            // other value begins at x.
                            switch (style.GetItem("text-anchor", "start"))
                            {
                                case "middle":
                                    stringFormat.Alignment = StringAlignment.Center;
                                    break;
                                case "end":
                                    stringFormat.Alignment = StringAlignment.Far;
                                    break;
                                case "start":
                                default:
                                    stringFormat.Alignment = StringAlignment.Near;
                                    break;
                            }
                            // Far line alignment puts the bottom of the line box at y, so text
                            // sits above the point the way SVG text sits on its baseline. fPad
                            // then moves it down slightly.
                            stringFormat.LineAlignment = StringAlignment.Far;

                            String transform = style["transform"];
                            if (transform.Contains("rotate"))
                            {
                                // The pattern expects rotate(angle cx,cy), with one whitespace
                                // before cx and a comma between cx and cy, for example rotate(-90
                                // 40,200). If several rotations match, the last one sets the
                                // values used.
                                Regex re = new Regex(@"rotate\((?<a>-?\d*\.?\d)(\s)(?<x>-?\d*\.?\d)(,)(?<y>-?\d*\.?\d)");
                                var results = re.Matches(transform);
                                float rotateX = 0f, rotateY = 0f, rotateAngle = 0f;
                                foreach (Match result in results)
                                {
                                    rotateX = float.Parse(result.Groups["x"].ToString());
                                    rotateY = float.Parse(result.Groups["y"].ToString());
                                    rotateAngle = float.Parse(result.Groups["a"].ToString());

                                    // For a quarter turn the pivot is moved by fPad: plus fPad at
                                    // -90 degrees and minus fPad at 90 degrees.
                                    if (rotateAngle == -90)
                                    {
                                        rotateX += fPad;
                                    }
                                    else if (rotateAngle == 90)
                                    {
                                        rotateX -= fPad;
                                    }
                                }

                                // Translate, rotate and translate back make a rotation about
                                // (rotateX, rotateY). Each call prepends, so the padding
                                // translation that follows is applied to the text before the
                                // rotation and therefore moves it along the rotated axes.
                                objGraphics.TranslateTransform(rotateX, rotateY);
                                objGraphics.RotateTransform(rotateAngle);
                                objGraphics.TranslateTransform(-rotateX, -rotateY);


                                // MeasureTrailingSpaces is set only for rotated text, so trailing
                                // spaces count toward the advance only in that branch.
                                objGraphics.TranslateTransform(fPad - 2, fPad + 2);
                                stringFormat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
                                objGraphics.DrawString(nodeTextValue, destFont, brushFill, x, y, stringFormat);
                            }
                            else
                            {
                               if (penStroke == null)
                               {
                                  objGraphics.DrawString(nodeTextValue, destFont, brushFill, x, y + fPad, stringFormat);
                               }
                            }

                            // int.MaxValue as the layout width prevents wrapping, so the measure
                            // is a single line. Example: x 10 and a run 35 px wide leave x at 45
                            // for the next run.
                            x = x + objGraphics.MeasureString(nodeTextValue, destFont, int.MaxValue, stringFormat).Width;
                            // Writing the position back into style is how a parent DrawText call
                            // learns where a tspan ended.
                            style["x"] = x.ToString();
                            style["y"] = y.ToString();
                            if (destFont != null) destFont.Dispose();
                        }

                        if (brushFill != null) brushFill.Dispose();
                        if (penStroke != null) penStroke.Dispose();
                    }
                }
                objGraphics.SmoothingMode = saveSmoothingMode;
            }
            catch (Exception e)
            {
                AddError(e);
            }
            finally
            {
                // Runs even after an exception. For unrotated text it just reassigns a copy of the
                // same transform.
                objGraphics.Transform = originalMatrix;
            }
        }

        private FontStyle GetAvailableFontStyles(String name)
        {
            // Constructing a FontFamily throws for a family that is not installed. Here that goes
            // up to DrawText's outer empty catch, which then tries the next family.
            FontFamily f = new FontFamily(name);

            // Enum values come back in numeric order, Regular, Bold, Italic, Underline, Strikeout,
            // so the first style the family supports is returned. Regular is returned when none is
            // reported.
            foreach (FontStyle fs in Enum.GetValues(typeof(FontStyle)))
            {
                if (f.IsStyleAvailable(fs)) return fs;
            }

            return FontStyle.Regular;
        }

        /// <summary>
        /// Converting "stroke-width" to float.
        /// </summary>
        /// <param name="style">Style specified to SVG tag</param>
        /// <param name="culture">A variable used when converting "stroke-width" to numerical value of float.</param>
        /// <returns>Variable converted to float by reading "stroke-width"</returns>
        public float StrokeWidth(StyleDictionary style, CultureInfo culture)
        {
            // Defaults to 1 when stroke-width is absent. A unit suffix such as 2px makes
            // float.Parse throw.
            return float.Parse(style.GetItem("stroke-width", "1"),  culture);
        }

        /// <summary>
        /// Obtaining Pen to be used in stroke.
        /// </summary>
        /// <param name="style">Style specified to SVG tag</param>
        /// <returns>Used for Pen of a stroke.</returns>
        public Pen GetStrokePen(StyleDictionary style)
        {
            // Returns null for stroke none or for a zero width. Otherwise the caller owns the Pen
            // and disposes it.
            Pen penStroke = null;
            string strStroke = style["stroke"];

            bool usesDash = false;

            if (strStroke != "none")
            {

                // stroke-opacity replaces opacity when both are set, because GetColor lets its
                // third argument win over its second.
                Color colorStroke = GetColor(strStroke, style["opacity"], style["stroke-opacity"]);
                // en-US fixes the decimal point for stroke-width only. Opacities and colour
                // numbers elsewhere are parsed with the thread's current culture.
                CultureInfo provider = new CultureInfo("en-US");
                float strokeWidth = this.StrokeWidth(style, provider);
                if (strokeWidth == 0) return penStroke;
                penStroke = new Pen(colorStroke, strokeWidth);

                string strokeDashPattern = style["stroke-dasharray"];
                // A dash array is used only when the value is neither empty nor none. GetDashArray
                // divides the lengths by the pen width, because GDI+ dash patterns are measured in
                // multiples of the pen width.
                if (strokeDashPattern != string.Empty && strokeDashPattern != "none")
                {
                    // Set Dashed
                    penStroke.DashPattern = GetDashArray(strokeDashPattern, strokeWidth);
                    usesDash = true;
                }

                string strStrokeLineCap = string.Empty;
                try
                {
                    strStrokeLineCap = style["stroke-linecap"];
                }
                catch {}

                // An absent linecap reads as an empty string and falls to the flat default. square
                // keeps flat dash caps, because DashCap has no square value.
                switch (strStrokeLineCap.ToLower())
                {
                    case "butt":
                        penStroke.SetLineCap(LineCap.Flat, LineCap.Flat, DashCap.Flat);
                        break;
                    case "round":
                        penStroke.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Round);
                        break;
                    case "square":
                        penStroke.SetLineCap(LineCap.Square, LineCap.Square, DashCap.Flat);
                        break;
                    default:
                        penStroke.SetLineCap(LineCap.Flat, LineCap.Flat, DashCap.Flat);
                        break;
                     
                }

                // Unknown or absent linejoin values fall back to Round.
                switch (style["stroke-linejoin"].ToLower())
                {

                    case "miter":
                        penStroke.LineJoin = LineJoin.Miter;
                        break;
                    case "round":
                        penStroke.LineJoin = LineJoin.Round;
                        break;
                    case "bevel":
                        penStroke.LineJoin = LineJoin.Bevel;
                        break;
                    default:
                        penStroke.LineJoin = LineJoin.Round;
                        break;
                }                
                // Arrow?
                if (!String.IsNullOrEmpty(style["marker-start"]))
                {
                    LineMarker lineMarker;
                    // The marker name is the text after the first #. Four names are recognised,
                    // and any other leaves lineMarker at None, so no custom start cap is set.
                    switch (style["marker-start"].Split('#')[1])
                    {
                        case "mCircle":
                            lineMarker = LineMarker.Circle;
                            break;
                        case "mArrow":
                            lineMarker = LineMarker.Arrow;
                            break;
                        case "mFillArrow":
                            lineMarker = LineMarker.FillArrow;
                            break;
                        case "mStealthArrow":
                            lineMarker = LineMarker.StealthArrow;
                            break;
                        default:
                            lineMarker = LineMarker.None;
                            break;
                    }
                    // LineMarker values are compared by reference, so only the shared static
                    // instances such as LineMarker.None and LineMarker.FillArrow match.
                    if (!ReferenceEquals(lineMarker, LineMarker.None))
                        using (GraphicsPath gpCap = new GraphicsPath())
                        {
                            lineMarker.Write(gpCap);
                            Point rotatePointCenter = new Point(0, 0);
                            Matrix rotateCapMatrix = new Matrix();
                            // The marker outline is rotated 270 degrees about the origin before it
                            // becomes the cap shape.
                            rotateCapMatrix.RotateAt(270, rotatePointCenter);
                            gpCap.Transform(rotateCapMatrix);

                            // Filled and stealth arrows pass the path as the cap's fill path. The
                            // other markers pass it as the stroke path, so they are outlined.
                            using (CustomLineCap lineStartCap = (ReferenceEquals(lineMarker, LineMarker.FillArrow) || ReferenceEquals(lineMarker, LineMarker.StealthArrow)) ? new CustomLineCap(gpCap, null) : new CustomLineCap(null, gpCap))
                            {
                                lineStartCap.SetStrokeCaps(LineCap.Round, LineCap.Round);
                                lineStartCap.WidthScale = lineMarker.WidthScale;
                                lineStartCap.BaseInset = lineMarker.BaseInset;
                                penStroke.CustomStartCap = lineStartCap;
                            }
                        }
                }
                if (ClassicMode && strokeWidth == 1 && usesDash)
                {
                    string strOpacity = style["opacity"];

                    float opacity = 1.0f;
                    if (strOpacity != string.Empty) opacity = float.Parse(strOpacity);
                    if (opacity == 0.5f)
                    {
                        penStroke.Width = penStroke.Width * 0.5f;
                    }
                }
            }
            return penStroke;
        }

        /// <summary>
        /// Obtaining Brush to be used in filling.
        /// </summary>
        /// <param name="style">Style specified to SVG tag</param>
        /// <returns>Used for brush of filling.</returns>
        public Brush GetFillBrush(StyleDictionary style)
        {
            // An empty rectangle is passed, so a gradient or pattern fill gets no size here, while
            // a solid colour does not need one.
            return GetFillBrush(style, new RectangleF(0, 0, 0, 0));
        }

        /// <summary>
        /// Obtaining Brush to be used in filling.
        /// </summary>
        /// <param name="style">Style specified to SVG tag</param>
        /// <param name="rect">Size of filled Brush of.</param>
        /// <returns>Used for brush of filling.</returns>
        public Brush GetFillBrush(StyleDictionary style, RectangleF rect)
        {
            Brush brushFill = null;
            String strFill = style["fill"];
            // An absent fill counts as none, so an element with no fill anywhere in its style gets
            // no brush and is only stroked.
            if (strFill == string.Empty) strFill = "none";
            if (strFill != "none")
            {
                // Gradients
                if (strFill.StartsWith("url("))
                {
                    // Example: url(#grad1) yields #grad1, and the lookup then uses grad1.
                    String strFillName = strFill.Substring(4).Split(')')[0].Trim();
                    if (strFillName.StartsWith("#"))
                    {
                        string strFillXPath = "//*[@id=\"" + strFillName.Substring(1) + "\"]";
                        XmlNode fillNode = svgRoot.SelectSingleNode(strFillXPath);
                        // An id that matches no element gives no fill at all, while a url without
                        // a # falls back to a white solid brush.
                        if (fillNode==null)
                        {
                            return null;
                        }
                        switch (fillNode.Name)
                        {
                            case "linearGradient":
                                // fill-opacity is handed to the gradient and applied to every
                                // stop, and opacity is not used for gradients. Any element type
                                // other than linearGradient or pattern gives no brush.
                                brushFill = GetLinearGradientBrush(fillNode, rect, style["fill-opacity"]);
                                break;
                            case "pattern":
                                brushFill = GetPatternBrush(fillNode, rect);
                                break;
                            default:
                                brushFill = null;
                                break;
                        }
                    }
                    else
                    {
                        brushFill = new SolidBrush(Color.White);
                    }
                }
                else
                {
                    // A plain colour combines opacity and fill-opacity through GetColor, where
                    // fill-opacity wins when it is present.
                    Color colorFill = GetColor(strFill, style["opacity"], style["fill-opacity"]);
                    brushFill = new SolidBrush(colorFill);
                }
            }
            return brushFill;
        }

        /// <summary>
        /// Obtaining the pattern brush to be used in filling.
        /// </summary>
        /// <param name="node">The node corresponding to the color information of the list.</param>
        /// <param name="rect">Size of filled Brush of.</param>
        /// <returns>Used for brush of filling.</returns>
        public Brush GetPatternBrush(XmlNode node, RectangleF rect)
        {
            // The tile size comes from the pattern's width and height. A percentage is taken of
            // the filled shape's bounds: 25% on a shape 200 wide gives a 50 pixel tile.
            StyleDictionary style = new StyleDictionary(node);
            style.ApplyAttributes(node);

            string sWidth = style["width"];
            string sHeight = style["height"];
            float width;
            float height;

            // support 99%
            if (IsPercentage(sWidth))
            {
                width = ParsePercentage(sWidth) * rect.Width;
            }
            else
            {
                width = float.Parse(sWidth);
            }

            if (IsPercentage(sHeight))
            {
                height = ParsePercentage(sHeight) * rect.Height;
            }
            else
            {
                height = float.Parse(sHeight);
            }

            // Bitmap[w,h] size must be an integer type - int works but float fails
            //           but in speed trials using (int) rather than round((float)) shows no
            //           advantace to using strict integer types

            Bitmap bitmap = new Bitmap((int)width, (int)height);
            // The float size is truncated to int, so a width of 40.9 gives a 40 pixel tile, and a
            // width below 1 gives 0, which the Bitmap constructor rejects.
            Graphics graphics = Graphics.FromImage(bitmap);

            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

            // The pattern's children are drawn into the tile with no world transform, so the tile
            // is not scaled by the outer viewBox.
            Render(graphics, node, null);

            if (graphics != null) graphics.Dispose();
            // The brush is built from the finished tile and returned, and the caller disposes it.
            var brushPattern = new TextureBrush(bitmap);
            if (bitmap != null) bitmap.Dispose();
            return brushPattern;
        }

        /// <summary>
        /// Obtaining Brush ot LinearGradient used in filling.
        /// </summary>
        /// <param name="rect">Size of figure painted in Brush.</param>
        /// <param name="node">The node corresponding to the color  information of Brush.</param>
        /// <param name="opacity">Concentration of color.</param>
        /// <returns></returns>
        public Brush GetLinearGradientBrush(XmlNode node, RectangleF rect, string opacity)
        {
            // The blend has a slot for each stop, and one at each end that carries the first and
            // the last stop colour out to 0 and 1.
            int stops = 0;
            // The first pass only counts stop children, so the blend arrays can be sized before
            // the second pass fills them.
            foreach (XmlNode stopNode in node.ChildNodes) if (stopNode.Name == "stop") stops++;
            ColorBlend colorBlend = new ColorBlend(stops + 2);
            int i = 1;
            StyleDictionary style;
            foreach (XmlNode stopNode in node.ChildNodes)
            {
                if (stopNode.Name == "stop")
                {
                    style = new StyleDictionary(stopNode);
                    style.ApplyAttributes(stopNode);
                    // Only stop-color and the fill-opacity passed in set each stop's colour.
                    Color color = GetColor(style["stop-color"], string.Empty, opacity);
                    colorBlend.Colors[i] = color;
                    // offset may be a fraction or a percentage, because ParsePercentage accepts
                    // both forms.
                    colorBlend.Positions[i] = ParsePercentage(style["offset"]);
                    i++;
                }
            }
            // Example: two stops, 0% red and 100% blue, fill four slots with positions 0, 0, 1, 1
            // and colours red, red, blue, blue. Slot 0 keeps its default position of 0.
            colorBlend.Colors[0] = colorBlend.Colors[1];
            colorBlend.Colors[i] = colorBlend.Colors[i - 1];
            colorBlend.Positions[i] = 1;
            style = new StyleDictionary();
            // The defaults give a left-to-right gradient across the shape, and the node's style
            // and then its attributes override them.
            style["x1"] = "0%";
            style["y1"] = "0%";
            style["x2"] = "100%";
            style["y2"] = "0%";
            style.Apply(node);
            style.ApplyAttributes(node);

            // Endpoints are fractions of the filled shape's bounds: x1 0% and x2 100% on bounds
            // starting at x 10 with width 200 give points at x 10 and x 210. A value without % is
            // also read as a fraction.
            PointF linePoint1 = new PointF(rect.X + rect.Width * ParsePercentage(style["x1"]), rect.Y + rect.Height * ParsePercentage(style["y1"]));
            PointF linePoint2 = new PointF(rect.X + rect.Width * ParsePercentage(style["x2"]), rect.Y + rect.Height * ParsePercentage(style["y2"]));
            if (ClassicMode)
            {
                Color col = GetBlendedColor(colorBlend.Colors[1], colorBlend.Colors[2]);
                SolidBrush brushGradient = new SolidBrush(col);                               
                return brushGradient;
            }
            else
            {
                // The two colours given to the constructor are replaced once InterpolationColors
                // takes the full stop list.
                LinearGradientBrush brushGradient = new LinearGradientBrush(linePoint1, linePoint2, colorBlend.Colors[0], colorBlend.Colors[i]);
                brushGradient.InterpolationColors = colorBlend;
                return brushGradient;
            }
        }

        private Color GetBlendedColor(Color c1, Color c2)
        {
            Func<byte, byte, int> blend = (a, b) => {
                return Convert.ToInt32(Math.Floor((a+b)/2f));
            };
            return Color.FromArgb(blend(c1.A, c2.A), blend(c1.R, c2.R), blend(c1.G, c2.G), blend(c1.B, c2.B));
        }

        /**
         * EMF files will not render native alpha levels and so the color must be
         * converted to simulate the transparency effect. Windows Explorer thumbnails
         * are native WMF files and so would also benefit from this mode.
         */
        private Boolean ClassicMode
        {
            get
            {
                return (false || false && imageFormat != GraphicFormat.Wmf );
            }
        }

        /// <summary>
        /// Obtaining Color used in color.
        /// </summary>
        /// <returns></returns>
        public Color GetColor(string colorString, string opacityString, string extraOpacityString)
        {
            // A second opacity replaces the first rather than multiplying it. Example: opacity 0.5
            // with fill-opacity 0.8 gives 0.8, which becomes an alpha of 204.
            int red = 0;
            int green = 0;
            int blue = 0;
            float opacity = 1.0f;
            // Both strings are parsed with the current culture, and an empty string means no value
            // is given.
            if (opacityString != string.Empty) opacity = float.Parse(opacityString);
            if (extraOpacityString != string.Empty) opacity = float.Parse(extraOpacityString);

            float transparency = 1.0f - opacity;
            opacity = opacity * 255;
            int alpha = (int)Math.Round(opacity);

            if (colorString.StartsWith("#"))
            {
                string strColor = colorString.Substring(1);
                // An even number of hex digits is read as two digits per channel, and an odd
                // number as one digit per channel scaled by 17, so #f80 gives 255, 136, 0. Zeros
                // are appended first so that short strings still have enough characters to read.
                if (strColor.Length % 2 == 0)
                {
                    strColor = strColor + "000000";
                    red = int.Parse(strColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                    green = int.Parse(strColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                    blue = int.Parse(strColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    strColor = strColor + "000000";
                    red = int.Parse(strColor.Substring(0, 1), System.Globalization.NumberStyles.HexNumber) * 17;
                    green = int.Parse(strColor.Substring(1, 1), System.Globalization.NumberStyles.HexNumber) * 17;
                    blue = int.Parse(strColor.Substring(2, 1), System.Globalization.NumberStyles.HexNumber) * 17;
                }
                return ClassicMode ? MergeTransparency(transparency, red, green, blue) : Color.FromArgb(alpha, red, green, blue);
            }
            else if (colorString.StartsWith("rgb("))
            {
                // Spaces, the letters r, g, b and the parentheses are trimmed from the ends, then
                // the rest is split on commas. Each part may be an integer or a percentage and is
                // clamped by ParseColorNumber.
                var charsToTrim = new char[] { ' ', 'r', 'g', 'b', '(', ')' };
                string[] parts = colorString.Trim(charsToTrim).Split(new char[] { ',' });
                red = ParseColorNumber(parts[0]);
                green = ParseColorNumber(parts[1]);
                blue = ParseColorNumber(parts[2]);
                return ClassicMode ? MergeTransparency(transparency,red, green, blue) : Color.FromArgb(alpha, red, green, blue);
            }
            else
            {
                // Named colours go through Color.FromName, and an unknown name gives a colour with
                // every component zero. When opacity is below 1, the alpha is replaced while the
                // named colour's RGB is kept.
                if (alpha == 255)
                {
                    return Color.FromName(colorString);
                }
                else
                {
                    Color c = Color.FromName(colorString);

                    return ClassicMode ? MergeAlpha(alpha, c) : Color.FromArgb(alpha, c);
                }
            }
        }

        // Merge transparency with color to create new RGB
        // Does not work for EMFs only WMFs
        private Color MergeTransparency(double transparency, double r, double g, double b)
        {
            Func<double, int> AddChannelColor = (n) =>
            {
                double c = n + ((255 - n) * transparency);

                return Convert.ToInt32(Math.Floor(c));          
            };

            if (transparency < 1)
            {
                return Color.FromArgb(AddChannelColor(r), AddChannelColor(g), AddChannelColor(b));
            }

            return Color.FromArgb(0, AddChannelColor(r), AddChannelColor(g), AddChannelColor(b));
        }

        // Dithering color for EMF Rendering
        // This would be best incorporated into MergeTransparency but this is a quick
        //  solution to solve the alpha problem when rendering EMF images via the referenced EMF library.
        private Color MergeAlpha(int alpha, Color c)
        {
           float alphaFactor = alpha / 255;

           Func<byte, int> WithAlpha = (n) =>
           {
               return Convert.ToInt32(Math.Floor(n * alphaFactor));
           };

           if (alpha > 0)
           {
               return Color.FromArgb(WithAlpha(c.R), WithAlpha(c.G), WithAlpha(c.B));
           }
           return Color.FromArgb(0, WithAlpha(c.R), WithAlpha(c.G), WithAlpha(c.B));

        }

        public int ParseColorNumber(string colorNumber)
        {
            int n;
            // Example: 50% gives (int)(255 * 0.5), which truncates 127.5 to 127. A plain 300 is
            // clamped to 255, and -5 to 0.
            if (colorNumber.Trim().EndsWith("%"))
            {
                n = (int)(255 * ParsePercentage(colorNumber));
            }
            else
            {
                n = int.Parse(colorNumber.Trim());
            }
            if (n < 0) n = 0;
            if (n > 255) n = 255;
            return n;
        }

        public float ParsePercentage(string percentageString)
        {

            var charsToTrim = new char[] { ' ', '%' };
            // Only a trailing % and spaces are removed; a value with no % is already a fraction,
            // so "50%" and "0.5" both give 0.5.
            float f = float.Parse(percentageString.TrimEnd(charsToTrim));
            if (IsPercentage(percentageString)) f = f / 100;

            return f;
        }

        public bool IsPercentage(string numberString)
        {
            // Trailing spaces are ignored, so 50% followed by a space still counts as a
            // percentage.
            return numberString.Trim().EndsWith("%");
        }

        /// <summary>
        /// Reading a array of strokeDashPattern and Return a array of Single
        /// </summary>
        /// <param name="strokeDashPattern"></param>
        /// <param name="strokeWidth"></param>
        /// <returns></returns>
        public float[] GetDashArray(string strokeDashPattern,float? strokeWidth)
        {
            string[] dashItems;
            // Items are split on commas when the value contains any comma, otherwise on single
            // spaces. An empty item, for example from two spaces in a row, makes float.Parse
            // throw.
            if (strokeDashPattern.IndexOf(',') > -1)
            {
                dashItems = strokeDashPattern.Trim().Split(new char[] { ',' });
            }
            else
            {
                dashItems = strokeDashPattern.Trim().Split(new char[] { ' ' });
            }

            float[] dashArray = new float[dashItems.Length];
            try
            {

                // When strokedash[] is true in GDI+, it is necessary that I am 2 or more times of width
                float gapWidth = Math.Max(strokeWidth ?? 1f, 2f);

                // Dash entries are divided by the stroke width, and gap entries by the larger of
                // the width and 2. Example: stroke-dasharray 36 18 at width 1 gives 36 and 9.
                var gapWidths = new float[] {
                    strokeWidth ?? 1f,
                    gapWidth
                };

                for (int i = 0; i < dashArray.Length; i++)
                {
                    // Dash items use the thread's current culture, unlike stroke-width, so a
                    // decimal value may be read differently under cultures that use a comma as the
                    // decimal separator.
                    float dashItem = float.Parse(dashItems[i], System.Threading.Thread.CurrentThread.CurrentCulture);

                    // Even if stroke dash is true in Excel, it is false in GDI+ and it becomes an arrangement with the same length from an element. 
                    // However, it is this length when GDI+ becomes small than 1px though it can be the same length also as the value 
                    // of stroke-dasharray. The thing it shirinks very small.
                    // A pattern is "minute part=it was shrunk even a thing excessively to" the length when width is small (1px or less) in dash 
                    // Only a thing that is the same length becomes meaningless. It supported by the way which adds width to a 
                    // value though an arrangement corresponds.

                    var dashWidth = dashItem/gapWidths[i%2];

                    if (ClassicMode && (strokeWidth ?? 1f) <= 1f)
                    {
                        dashArray[i] = (i % 2 == 0 ? dashWidth : Math.Max(dashWidth, 3f));
                    }
                    else
                    {
                        dashArray[i] = dashWidth;
                    }
                }               
            }
            catch { /* Not much we can do here */ }
            // After a parse failure the array is returned with the entries converted so far and
            // zeros in the rest.
            return dashArray;
        }

        /// <summary>
        /// Creating GraphicsPath bonding points from Path.
        /// </summary>
        /// <param name="strPath">"path" of SVG read.</param>
        /// <returns>Instance of GraphicsPath created from Path.</returns>
        private GraphicsPath BuildPath(string strPath)
        {
            // Each regex alternative matches one command letter with its full argument list. A
            // pair of numbers with no letter matches the first alternative with an empty op, which
            // repeats the previous line command, or the line command that follows a move.
            var path = new GraphicsPath();
            // http://www.codeproject.com/Articles/10343/Microsoft-Visio-Stencil-Viewer STARTS
            Regex crPath = new Regex(@"((?<op>L|l?)\s*,?\s*?" +
                @"(?<x>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y>-?\d+\.?\d*))" +

                // "Move to" will also do as "Move By". 
                @"|((?<op>M|m)\s*,?\s*" +
                @"(?<x>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y>-?\d+\.?\d*))" +

                // "Horizontal lineto" parts
                @"|((?<op>H|h)\s*,?\s*" +
                @"(?<x>-?\d+\.?\d*))" +

                // "Vertical lineto" 
                @"|((?<op>V|v)\s*,?\s*" +
                @"(?<y>-?\d+\.?\d*))" +

                // "Close the path will also do as "Move By". 
                @"|((?<op>Z|z))" +


                // "x-axis-rotation" 
                @"|((?<op>A|a)\s*,?\s*" +
                @"(?<rx>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<ry>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<xAxisRotation>-?\d+)\s*,?\s*" +
                @"(?<largeArc>-?\d+)\s*,?\s*" +
                @"(?<sweep>-?\d+)\s*,?\s*" +
                @"(?<x>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y>-?\d+\.?\d*))" +

                // "Quad bezier curveto will do the path1 as "A control point". 
                @"|((?<op>Q|q)\s*,?\s*" +
                @"(?<x1>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y1>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<x>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y>-?\d+\.?\d*))" +

                // "Curve to will do the path1 as "A control point". Two points are specified.
                @"|((?<op>C|c)\s*,?\s*" +
                @"(?<x1>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y1>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<x2>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y2>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<x>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y>-?\d+\.?\d*))" +

                // "Quad bezier curveto". Curving becomes longer than C~.
                @"|((?<op>T|t)\s*,?\s*" +
                @"(?<x>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y>-?\d+\.?\d*))" +

                // "Curve to parts" 
                @"|((?<op>S|s)\s*,?\s*" +
                @"(?<x2>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y2>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<x>-?\d+\.?\d*)\s*,?\s*" +
                @"(?<y>-?\d+\.?\d*))"
            );
            // http://www.codeproject.com/Articles/10343/Microsoft-Visio-Stencil-Viewer ENDS
            var matches = crPath.Matches(strPath);
            // lastX1/lastY1 hold the reflected control point used by the smooth commands T and S.
            // Every other command resets them to the current point; an arc starts at lastX/lastY.
            float x = 0, y = 0, x1 = 0, y1 = 0, x2 = 0, y2 = 0, lastX = x, lastY = y, lastX1 = x1, lastY1 = y1;
            float rx = 0, ry = 0;
            // startX/startY hold where the figure began, to which Z brings the current point back.
            float startX = 0, startY = 0;
            Int32 sweep = 0, largeArc = 0, xAxisRotation = 0;
            // lastOp starts as L, so number pairs that come before any command draw absolute lines
            // from the origin.
            string lastOp = "L";
            string currentOp;
            foreach (Match m in matches)
            {
                currentOp = m.Groups["op"].ToString();
                // Example: M10 10 20 20 30 30 moves to 10,10 and sets lastOp to L, so the bare
                // pairs draw lines to 20,20 and 30,30. After m instead of M, they would be
                // relative lines.
                if (currentOp == String.Empty) currentOp = lastOp;
                // A lowercase command is relative: its points are offsets from the current point.
                float dx = char.IsLower(currentOp[0]) ? lastX : 0, dy = char.IsLower(currentOp[0]) ? lastY : 0;
                // lastX and lastY hold the current point that every command starts from. Each case
                // moves it to the command's end point.
                switch (currentOp)
                {
                    case "L":
                        x = float.Parse(m.Groups["x"].ToString());
                        y = float.Parse(m.Groups["y"].ToString());
                        // Absolute coordinates ignore dx and dy. The line runs from the current
                        // point to the new point.
                        path.AddLine(lastX, lastY, x, y);
                        lastX = x; lastY = y;
                        lastX1 = lastX; lastY1 = lastY;
                        lastOp = "L";
                        break;
                    case "l":
                        x = lastX + float.Parse(m.Groups["x"].ToString());
                        y = lastY + float.Parse(m.Groups["y"].ToString());
                        path.AddLine(lastX, lastY, x, y);
                        lastX = x; lastY = y;
                        lastX1 = lastX; lastY1 = lastY;
                        lastOp = "l";
                        break;
                    case "M":
                        lastX = float.Parse(m.Groups["x"].ToString());
                        lastY = float.Parse(m.Groups["y"].ToString());
                        // StartFigure begins a new subpath, so the next segment is not joined to
                        // the previous figure. The move itself draws nothing.
                        path.StartFigure();
                        startX = lastX; startY = lastY;
                        lastX1 = lastX; lastY1 = lastY;
                        lastOp = "L";
                        break;
                    case "m":
                        // A relative move adds to the current point. It sets lastOp to l, so the
                        // number pairs that follow are relative lines.
                        lastX += float.Parse(m.Groups["x"].ToString());
                        lastY += float.Parse(m.Groups["y"].ToString());
                        path.StartFigure();
                        startX = lastX; startY = lastY;
                        lastX1 = lastX; lastY1 = lastY;
                        lastOp = "l";
                        break;
                    case "H":
                    case "h":
                        // H and V change one coordinate and keep the other, with dx or dy adding
                        // the current point for the lowercase forms. lastOp is left unchanged.
                        x = dx + float.Parse(m.Groups["x"].ToString());
                        path.AddLine(lastX, lastY, x, lastY);
                        lastX = x;
                        lastX1 = lastX; lastY1 = lastY;
                        break;
                    case "V":
                    case "v":
                        y = dy + float.Parse(m.Groups["y"].ToString());
                        path.AddLine(lastX, lastY, lastX, y);
                        lastY = y;
                        lastX1 = lastX; lastY1 = lastY;
                        break;
                    case "Z": 
                    case "z": 
                        // CloseFigure adds the closing segment, and the current point returns to
                        // the figure's start, so a following relative command is measured from
                        // there.
                        path.CloseFigure();
                        lastX = startX; lastY = startY;
                        lastX1 = lastX; lastY1 = lastY;
                        break;
                    case "A":
                    case "a":
                        rx = float.Parse(m.Groups["rx"].ToString());
                        ry = float.Parse(m.Groups["ry"].ToString());

                        xAxisRotation = int.Parse(m.Groups["xAxisRotation"].ToString());
                        largeArc = int.Parse(m.Groups["largeArc"].ToString());
                        sweep = int.Parse(m.Groups["sweep"].ToString());

                        x = dx + float.Parse(m.Groups["x"].ToString());
                        y = dy + float.Parse(m.Groups["y"].ToString());

                        // The arc from the current point to (x, y) goes to SvgPath.AddToPath with
                        // the radii, rotation and both flags. The radii are not offset by dx or
                        // dy.
                        SvgPath.AddToPath(
                            path, 
                            new PointF(lastX, lastY), 
                            rx, ry, 
                            xAxisRotation, 
                            largeArc, 
                            sweep, 
                            new PointF(x, y)
                        );

                        lastX = x; lastY = y;
                        lastX1 = lastX; lastY1 = lastY;
                        break;
                    case "Q":
                    case "q":
                        x = dx + float.Parse(m.Groups["x"].ToString());
                        y = dy + float.Parse(m.Groups["y"].ToString());
                        x1 = dx + float.Parse(m.Groups["x1"].ToString());
                        y1 = dy + float.Parse(m.Groups["y1"].ToString());
                        // Both cubic control points are set to the single quadratic control point.
                        // The reflection of that point through the end point is stored for a
                        // following T.
                        path.AddBezier(lastX, lastY, x1, y1, x1, y1, x, y);
                        lastX = x; lastY = y;
                        lastX1 = 2f * lastX - x1;
                        lastY1 = 2f * lastY - y1;
                        break;
                    case "C":
                    case "c":
                        x = dx + float.Parse(m.Groups["x"].ToString());
                        y = dy + float.Parse(m.Groups["y"].ToString());
                        x1 = dx + float.Parse(m.Groups["x1"].ToString());
                        y1 = dy + float.Parse(m.Groups["y1"].ToString());
                        x2 = dx + float.Parse(m.Groups["x2"].ToString());
                        y2 = dy + float.Parse(m.Groups["y2"].ToString());
                        path.AddBezier(lastX, lastY, x1, y1, x2, y2, x, y);
                        lastX = x; lastY = y;
                        // Stores the second control point reflected through the end point for a
                        // following S or T: end 100,50 with control 90,40 gives 110,60.
                        lastX1 = 2f * lastX - x2;
                        lastY1 = 2f * lastY - y2;
                        break;
                    case "T":
                    case "t":
                        x = dx + float.Parse(m.Groups["x"].ToString());
                        y = dy + float.Parse(m.Groups["y"].ToString());
                        // Uses lastX1 and lastY1 as the previous command left them. After a
                        // command that reset them to the current point, the segment becomes a
                        // straight curve.
                        path.AddBezier(lastX, lastY, lastX1, lastY1, lastX1, lastY1, x, y);
                        lastX = x; lastY = y;
                        lastX1 = 2f * lastX - lastX1;
                        lastY1 = 2f * lastY - lastY1;
                        break;
                    case "S":
                    case "s":
                        x = dx + float.Parse(m.Groups["x"].ToString());
                        y = dy + float.Parse(m.Groups["y"].ToString());
                        x2 = dx + float.Parse(m.Groups["x2"].ToString());
                        y2 = dy + float.Parse(m.Groups["y2"].ToString());
                        // The first control point is the stored reflection, and only the second
                        // control point comes from the command.
                        path.AddBezier(lastX, lastY, lastX1, lastY1, x2, y2, x, y);
                        lastX = x; lastY = y;
                        lastX1 = 2f * lastX - x2;
                        lastY1 = 2f * lastY - y2;
                        break;
                    default:
                        Console.WriteLine("** unrecognised operation **");
                        break;
                }
            }
            return path;
        }

        /// <summary>
        /// Creating an instance of PointF array from attribute "points" of SVG.
        /// </summary>
        /// <param name="strPoints">"points" of SVG.</param>
        /// <returns>The instance of PointF made from points.</returns>
        private PointF[] GetPoints(string strPoints, bool loop)
        {
            // Reads numbers as x,y pairs separated by commas or whitespace. Each match becomes one
            // point, parsed with the current culture.
            Regex regPoint = new Regex(@"(?<x>-?\d+\.?\d*)(\s|,)*(?<y>-?\d+\.?\d*)");
            var matches = regPoint.Matches(strPoints);
            // A polygon gets one extra slot for the first point again: 0,0 10,0 10,10 gives four
            // points ending at 0,0.
            PointF[] points = new PointF[matches.Count + (loop ? 1 : 0)];
            int i = 0;
            foreach (Match m in matches)
            {
                points[i++] = new PointF(float.Parse(m.Groups["x"].ToString()), float.Parse(m.Groups["y"].ToString()));
            }
            if (loop) points[i] = new PointF(points[0].X, points[0].Y);
            return points;
        }

        /// <summary>
        /// Loading the image from "href" of Svg.
        /// </summary>
        /// <param name="uri">The "href" of Svg.</param>
        /// <returns>The instance of Image made from "href."</returns>
        private Image LoadImage(string uri)
        {
            // The caller draws the returned Image and disposes it.
            Stream stream = GetURIStream(uri);
            return Image.FromStream(stream);
        }

        /// <summary>
        /// Reading as a result of having read the uri.
        /// </summary>
        /// <param name="uri">The "href" of Svg.</param>
        /// <returns>A stream converted from uri.</returns>
        private Stream GetURIStream(string uri)
        {
            // Only data: URIs with ;base64, are decoded. The media type is captured but not
            // checked, and every other URI returns null.
            Regex reImageInline = new Regex(@"data:(?<mediatype>[^;]*);base64,(?<data>.*)", RegexOptions.Singleline);
            Match m = reImageInline.Match(uri);
            if (m.Success)
            {
                // The Uri contains data inline encoded, so just decode and return that.
                byte[] imageBytes = Convert.FromBase64String(m.Groups["data"].ToString());
                return new MemoryStream(imageBytes, false);
            }
            return null;
        }

        /// <summary>
        /// Get Node of SVG
        /// </summary>
        /// <param name="uri"># + ID of Dom that wants to acquire</param>
        /// <returns>Node corresponding to uri</returns>
        public XmlNode GetNodeByURI(string uri)
        {
            // Only fragment references of the form #id resolve. The id can match any element under
            // the root, in any namespace.
            if (uri.StartsWith("#"))
            {
                string id = uri.Substring(1);
                var xpath = "//*[@id=\"" + id + "\"]";
                return svgRoot.SelectSingleNode(xpath);
            }
            return null;
        }

        /// <summary>
        /// Drawing and converting "symbol" to gdi.
        /// </summary>
        /// <param name="node">XmlNode of "symbol"</param>
        /// <param name="objGraphics">Converted result is placed from this argument.</param>
        /// <param name="style">Style specified to SVG tag</param>
        public void DrawSymbol(XmlNode node, StyleDictionary style, Graphics objGraphics)
        {
            // The use element's width and height go through int.Parse and size an offscreen
            // bitmap.
            if (node == null) return;
            int width = int.Parse(style["width"]);
            int height = int.Parse(style["height"]);
            float x = float.Parse(style["x"]);
            float y = float.Parse(style["y"]);
            String viewBox = node.Attributes.GetNamedItem("viewBox").Value;
            String[] viewBoxValues = viewBox.Split();
            float vx = float.Parse(viewBoxValues[0]);
            float vy = float.Parse(viewBoxValues[1]);
            float vw = float.Parse(viewBoxValues[2]);
            float vh = float.Parse(viewBoxValues[3]);

            // The symbol's viewBox is scaled into that bitmap: width 40 with a viewBox of 0 0 20
            // 20 gives a scale of 2.
            float sx = width / vw;
            float sy = height / vh;

            Bitmap bitmap = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(bitmap);

            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

            graphics.ScaleTransform(sx, sy);
            graphics.TranslateTransform(-vx, -vy);

            // The symbol's children are rendered without the use element's style, then the bitmap
            // is drawn into the outer Graphics at width by height.
            Render(graphics, node, null);

            if (graphics != null) graphics.Dispose();

            objGraphics.DrawImage(bitmap, x + vx / 2, y + vy / 2, width, height);

            if (bitmap != null) bitmap.Dispose();
        }

        /// <summary>
        /// Drawing and converting "group" to gdi.
        /// </summary>
        /// <param name="node">XmlNode of "group"</param>
        /// <param name="style">Style specified to SVG tag</param>
        /// <param name="objGraphics">Converted result is placed from this argument.</param>
        public void DrawGroup(XmlNode node, StyleDictionary style, Graphics objGraphics)
        {
            // The group's children are drawn moved by the use's x and y, then the transform is put
            // back.
            Matrix originalMatrix = objGraphics.Transform;
            // x and y default to 0. The group's children are rendered with no parent style, so
            // properties set on the use element are not inherited.
            objGraphics.TranslateTransform(float.Parse(style.GetItem("x", "0")), float.Parse(style.GetItem("y", "0")));
            Render(objGraphics, node, null);
            objGraphics.Transform = originalMatrix;
        }

        // Helper Methods

        /// <summary>
        /// href attribute of XMLNode.
        /// </summary>
        /// <param name="node">Xml Node</param>
        /// <returns>Value of href attribute</returns>
        private string GetHref(XmlNode node)
        {
            // Only the href attribute in the xlink namespace is read. When there is none, the
            // empty string is returned, which callers treat as no reference.
            XmlNode attribute = node.Attributes["href", "http://www.w3.org/1999/xlink"];
            if (attribute != null) return attribute.Value;
            else return string.Empty;
        }

        /// <summary>
        /// SmoothingMode of a Graphics class.
        /// </summary>
        /// <param name="style">Style specified to SVG tag</param>
        /// <returns>The constant of SmoothingMode of enumerated constants.</returns>
        private SmoothingMode GetSmoothingMode(StyleDictionary style)
        {
            SmoothingMode smoothingMode = SmoothingMode.AntiAlias;
            // auto and unrecognised values give anti-aliasing, the latter through
            // defaultSmoothingMode. optimizeSpeed and crispEdges both give HighSpeed, and
            // geometricPrecision gives HighQuality.
            switch (style["shape-rendering"])
            {
                case "auto":
                    smoothingMode = SmoothingMode.AntiAlias;
                    break;
                case "optimizeSpeed":
                    smoothingMode = SmoothingMode.HighSpeed;
                    break;
                case "crispEdges":
                    smoothingMode = SmoothingMode.HighSpeed;
                    break;
                case "geometricPrecision":
                    smoothingMode = SmoothingMode.HighQuality;
                    break;
                default:
                    smoothingMode = this.defaultSmoothingMode;
                    break;
            }
            return smoothingMode;
        }

        /// <summary>
        /// TextRenderingHint of a Graphics class.
        /// </summary>
        /// <param name="style">Style specified to SVG tag</param>
        /// <returns>The constant of TextRenderingHint of enumerated constants.</returns>
        private TextRenderingHint GetTextRenderingHint(StyleDictionary style)
        {
            TextRenderingHint textRenderingHint = TextRenderingHint.AntiAliasGridFit;
            switch (style["text-rendering"])
            {
                case "auto":
                    textRenderingHint = TextRenderingHint.AntiAliasGridFit;
                    break;
                case "optimizeSpeed":
                    textRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    break;
                case "optimizeLegibility":
                    textRenderingHint = TextRenderingHint.AntiAliasGridFit;
                    break;
                case "geometricPrecision":
                    textRenderingHint = TextRenderingHint.AntiAlias;
                    break;
                default:
                    textRenderingHint = this.defaultTextRenderingHint;
                    break;
            }
            return textRenderingHint;
        }

        /// <summary>
        /// SmoothingMode of a Graphics class at the time of the character rendering which added the outline.
        /// </summary>
        /// <param name="style">Style specified to SVG tag</param>
        /// <returns>The constant of SmoothingMode of enumerated constants.</returns>
        private SmoothingMode GetOutlineTextSmoothingMode(StyleDictionary style)
        {
            SmoothingMode smoothingMode = SmoothingMode.Default;
            switch (style["text-rendering"])
            {
                case "auto":
                    smoothingMode = SmoothingMode.HighQuality;
                    break;
                case "optimizeSpeed":
                    smoothingMode = SmoothingMode.HighSpeed;
                    break;
                case "optimizeLegibility":
                    smoothingMode = SmoothingMode.HighQuality;
                    break;
                case "geometricPrecision":
                    smoothingMode = SmoothingMode.AntiAlias;
                    break;
                default:
                    smoothingMode = SmoothingMode.HighQuality; 
                    break;
            }
            return smoothingMode;
        }



    } // End of Class 'SVGImage'

} // End of Namespace 'SvgRendererLibrary.Helpers'
