// Stand-in for SkiaSharp.Extended.Svg's SKSvg: reads an SVG document into a SkiaSharp picture,
// handing the work on to the served Svg.Skia.
using System.Xml;

namespace SkiaSharp.Extended.Svg;

public class SKSvg
{
    private readonly global::Svg.Skia.SKSvg _svg = new();

    /// <summary>The picture of the last document loaded.</summary>
    public SKPicture Picture => _svg.Picture;

    public SKPicture Load(XmlReader reader) => _svg.Load(reader);
}
