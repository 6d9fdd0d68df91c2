// Stand-in for SkiaSharp (colours and paints), recording drawing calls as SVG: the native
// libSkiaSharp can't be linked into the WebAssembly build here (see Geometry.cs). A paint becomes
// the SVG attributes of the element drawn with it.
using System.Globalization;
using System.Text;

namespace SkiaSharp;

public enum SKPaintStyle { Fill, Stroke }

public enum SKStrokeCap { Butt, Round }

public enum SKTextAlign { Left, Center }

public enum SKBlendMode { SrcOver, Modulate }

public readonly struct SKColor(byte red, byte green, byte blue, byte alpha = 255)
{
    public byte Red { get; } = red;
    public byte Green { get; } = green;
    public byte Blue { get; } = blue;
    public byte Alpha { get; } = alpha;

    /// <summary>Reads "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB" (the '#' may be left out).</summary>
    public static bool TryParse(string hexString, out SKColor color)
    {
        color = default;
        var hex = hexString?.Trim().TrimStart('#') ?? "";
        if (hex.Length is 3 or 4)
            hex = string.Concat(hex.Select(c => new string(c, 2)));
        if (hex.Length is not (6 or 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
            return false;
        if (hex.Length == 6)
            argb |= 0xFF000000;
        color = new SKColor((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));
        return true;
    }

    internal string ToSvg() => $"rgba({Red},{Green},{Blue},{Svg.N(Alpha / 255f)})";
}

public static class SKColors
{
    public static readonly SKColor Transparent = new(0, 0, 0, 0);
    public static readonly SKColor Black = new(0, 0, 0);
    public static readonly SKColor White = new(255, 255, 255);
    public static readonly SKColor Green = new(0, 128, 0);
    public static readonly SKColor DarkGreen = new(0, 100, 0);
    public static readonly SKColor Lime = new(0, 255, 0);
}

public class SKPathEffect
{
    private float[] _intervals;
    private float _phase;

    public static SKPathEffect CreateDash(float[] intervals, float phase) => new() { _intervals = intervals, _phase = phase };

    internal string ToSvg() => $" stroke-dasharray=\"{string.Join(" ", _intervals.Select(Svg.N))}\" stroke-dashoffset=\"{Svg.N(_phase)}\"";
}

public class SKColorFilter
{
    private SKColor _color;
    private SKBlendMode _mode;

    public static SKColorFilter CreateBlendMode(SKColor color, SKBlendMode mode) => new() { _color = color, _mode = mode };

    /// <summary>
    /// An SVG filter with this id doing what the colour filter does: Modulate multiplies each channel
    /// by the colour's (the only mode the project filters with; other modes leave the colours as drawn).
    /// </summary>
    internal string ToSvg(string id)
    {
        float c(byte value) => value / 255f;
        var values = _mode == SKBlendMode.Modulate
            ? $"{Svg.N(c(_color.Red))} 0 0 0 0 0 {Svg.N(c(_color.Green))} 0 0 0 0 0 {Svg.N(c(_color.Blue))} 0 0 0 0 0 {Svg.N(c(_color.Alpha))} 0"
            : "1 0 0 0 0 0 1 0 0 0 0 0 1 0 0 0 0 0 1 0";
        return $"<filter id=\"{id}\" color-interpolation-filters=\"sRGB\"><feColorMatrix type=\"matrix\" values=\"{values}\"/></filter>";
    }
}

public class SKPaint : IDisposable
{
    public SKPaintStyle Style { get; set; }
    public SKColor Color { get; set; } = SKColors.Black;
    public float StrokeWidth { get; set; }
    public SKStrokeCap StrokeCap { get; set; }
    public float TextSize { get; set; } = 12;
    public SKTextAlign TextAlign { get; set; }
    public SKColorFilter ColorFilter { get; set; }
    public SKPathEffect PathEffect { get; set; }

    public void Dispose()
    {
    }

    /// <summary>The attributes that paint a shape's outline (a width of 0 is a one-pixel hairline).</summary>
    internal string Stroke()
    {
        var svg = new StringBuilder($" stroke=\"{Color.ToSvg()}\"");
        svg.Append(StrokeWidth > 0 ? $" stroke-width=\"{Svg.N(StrokeWidth)}\"" : " stroke-width=\"1\" vector-effect=\"non-scaling-stroke\"");
        if (StrokeCap == SKStrokeCap.Round)
            svg.Append(" stroke-linecap=\"round\"");
        svg.Append(PathEffect?.ToSvg());
        return svg.ToString();
    }

    /// <summary>The attributes that paint a shape's inside or outline, as Style says.</summary>
    internal string Fill() => Style == SKPaintStyle.Stroke ? " fill=\"none\"" + Stroke() : $" fill=\"{Color.ToSvg()}\"";
}
