// Stand-in for SkiaSharp.Extended.Svg's SKSvg: reads an SVG document into a picture of the SkiaSharp
// stand-in (stubs/SkiaSharp), which keeps the document's SVG text for the browser to draw. The
// picture's size is the document's width and height, or its viewBox's when it has none.
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace SkiaSharp.Extended.Svg;

public class SKSvg
{
    /// <summary>The picture of the last document loaded.</summary>
    public SKPicture Picture { get; private set; }

    public SKPicture Load(XmlReader reader)
    {
        var svg = XDocument.Load(reader).Root;
        var viewBox = ((string)svg.Attribute("viewBox"))?.Split([' ', ','], StringSplitOptions.RemoveEmptyEntries);
        float size(string name, int index) =>
            float.TryParse(((string)svg.Attribute(name))?.Replace("px", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value
            : viewBox?.Length == 4 && float.TryParse(viewBox[index], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value
            : 0;
        var (width, height) = (size("width", 2), size("height", 3));
        // Nested in the page's drawing, the document keeps its own size rather than filling the page.
        svg.SetAttributeValue("width", width.ToString(CultureInfo.InvariantCulture));
        svg.SetAttributeValue("height", height.ToString(CultureInfo.InvariantCulture));
        return Picture = new SKPicture(new SKRect(0, 0, width, height), svg.ToString(SaveOptions.DisableFormatting));
    }
}
