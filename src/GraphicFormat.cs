namespace SvgRendererLibrary
{
    /// <summary>
    /// The picture formats an SVG can be converted to.
    /// </summary>
    public enum GraphicFormat
    {
        Emf,
        Wmf,
        Png,
        Jpg,
        Gif,
        Eps
    }
}
