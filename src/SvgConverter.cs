/*
 * Converts an SVG file to another image format named by a string and returns the converter's
 * result string. The format name is matched case-insensitively, and any unrecognised name falls
 * back to Emf. "svg" needs no conversion and is copied instead. Otherwise an SVGImage is created
 * and disposed around one ConvertImage call, which gets the size only if both size strings parse.
 */
using System;
using System.IO;
using System.Drawing.Imaging;
using SvgRendererLibrary.Helpers;

namespace SvgRendererLibrary
{
    public class SvgConverter
    {
        public string ConvertSvgImage(string source, string destination, string format, string height, string width)
        {
            GraphicFormat gFormat;

            // Only the listed spellings match, so "jpg" falls to the Emf default.
            switch (format.ToLower())
            {
                case "emf":
                    gFormat = GraphicFormat.Emf;
                    break;
                case "wmf":
                    gFormat = GraphicFormat.Wmf;
                    break;
                case "png":
                    gFormat = GraphicFormat.Png;
                    break;
                case "jpeg":
                    gFormat = GraphicFormat.Jpg;
                    break;
                case "gif":
                    gFormat = GraphicFormat.Gif;
                    break;
                case "eps":
                    gFormat = GraphicFormat.Eps;
                    break;
                case "svg":
                    // The existing destination is overwritten, and no SVGImage is created.
                    File.Copy(source, destination, true);
                    return "true";
                default:
                    gFormat = GraphicFormat.Emf;
                    break;
            }
            
            string ret = string.Empty;
            using (SVGImage img = new SVGImage())
            {
                double imgWidth = 0;
                double imgHeight = 0;
                // Both strings must parse, and height is not parsed if width fails. For example,
                // width "120.6" and height "80" give 121 by 80. Math.Round rounds halves to even,
                // so 120.5 becomes 120.
                bool sizesParsed = Double.TryParse(width, out imgWidth) && Double.TryParse(height, out imgHeight);

                if (sizesParsed)
                {
                    ret = img.ConvertImage(source, destination, gFormat, Convert.ToInt32(Math.Round(imgWidth, 0)), Convert.ToInt32(Math.Round(imgHeight, 0)));
                }

                else
                {
                    ret = img.ConvertImage(source, destination, gFormat);
                }

            }

            return ret;
        }
    }
}
