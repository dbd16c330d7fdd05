using System;
using SvgRendererLibrary;

namespace Example
{
    /// <summary>
    /// Converts a chart SVG: Example.exe source destination format height width
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine(new SvgConverter().ConvertSvgImage(args[0], args[1], args[2], args[3], args[4]));
        }
    }
}
