// Stand-in for SkiaSharp's canvas, pictures, surfaces and bitmaps. The package's native
// libSkiaSharp can't be linked into the WebAssembly build here (that needs the wasm-tools workload
// and Emscripten, which no registry here serves), so a canvas records each drawing call as an SVG
// element under its current matrix, a picture keeps the SVG recorded into it, and a bitmap keeps
// its encoded bytes with the size read from the image file's header. The browser does the drawing.
using System.Buffers.Binary;
using System.Net;
using System.Text;

namespace SkiaSharp;

public class SKCanvas
{
    private static int _filters;
    private readonly StringBuilder _svg = new();
    private readonly SKRect _bounds;

    internal SKCanvas(SKRect bounds) => _bounds = bounds;

    public SKMatrix TotalMatrix { get; private set; } = SKMatrix.Identity;

    /// <summary>The SVG elements drawn so far.</summary>
    internal string Svg => _svg.ToString();

    public void Clear(SKColor color)
    {
        _svg.Clear();
        if (color.Alpha > 0)
            _svg.Append($"<rect x=\"{N(_bounds.Left)}\" y=\"{N(_bounds.Top)}\" width=\"{N(_bounds.Width)}\" height=\"{N(_bounds.Height)}\" fill=\"{color.ToSvg()}\"/>");
    }

    public void Translate(float dx, float dy) => TotalMatrix = TotalMatrix.PreConcat(SKMatrix.CreateTranslation(dx, dy));

    public void Scale(float s) => TotalMatrix = TotalMatrix.PreConcat(SKMatrix.CreateScale(s, s));

    public void DrawLine(float x0, float y0, float x1, float y1, SKPaint paint) =>
        Add($"<line x1=\"{N(x0)}\" y1=\"{N(y0)}\" x2=\"{N(x1)}\" y2=\"{N(y1)}\"{paint.Stroke()}", TotalMatrix, paint, "/>");

    public void DrawText(string text, float x, float y, SKPaint paint)
    {
        var anchor = paint.TextAlign == SKTextAlign.Center ? "middle" : "start";
        Add($"<text x=\"{N(x)}\" y=\"{N(y)}\" font-family=\"sans-serif\" font-size=\"{N(paint.TextSize)}\" text-anchor=\"{anchor}\"{paint.Fill()}",
            TotalMatrix, paint, $">{WebUtility.HtmlEncode(text)}</text>");
    }

    public void DrawBitmap(SKBitmap bitmap, float left, float top) =>
        Add($"<image x=\"{N(left)}\" y=\"{N(top)}\" width=\"{bitmap.Width}\" height=\"{bitmap.Height}\" href=\"{bitmap.DataUri}\"", TotalMatrix, null, "/>");

    public void DrawPicture(SKPicture picture, ref SKMatrix matrix, SKPaint paint = null) =>
        Add("<g", TotalMatrix.PreConcat(matrix), paint, $">{picture.Svg}</g>");

    private void Add(string open, SKMatrix matrix, SKPaint paint, string close)
    {
        var filter = "";
        if (paint?.ColorFilter != null)
        {
            var id = $"skia-filter-{Interlocked.Increment(ref _filters)}";
            _svg.Append(paint.ColorFilter.ToSvg(id));
            filter = $" filter=\"url(#{id})\"";
        }
        _svg.Append(open).Append($" transform=\"{matrix.ToSvg()}\"").Append(filter).Append(close);
    }

    private static string N(float value) => SkiaSharp.Svg.N(value);
}

/// <summary>A recorded drawing: the SVG elements drawn into its recorder, and the bounds it was recorded in.</summary>
public class SKPicture
{
    internal SKPicture(SKRect cullRect, string svg)
    {
        CullRect = cullRect;
        Svg = svg;
    }

    public SKRect CullRect { get; }

    internal string Svg { get; }
}

public class SKPictureRecorder
{
    private SKCanvas _canvas;
    private SKRect _cullRect;

    public SKCanvas BeginRecording(SKRect cullRect)
    {
        _cullRect = cullRect;
        return _canvas = new SKCanvas(cullRect);
    }

    public SKPicture EndRecording() => new(_cullRect, _canvas.Svg);
}

/// <summary>A drawing surface of the given size whose canvas records SVG.</summary>
public class SKSurface
{
    internal SKSurface(SKImageInfo info) => Canvas = new SKCanvas(new SKRect(0, 0, info.Width, info.Height));

    public SKCanvas Canvas { get; }
}

/// <summary>An encoded image (PNG, JPEG, GIF or BMP) with its size from the file's header; the browser decodes it.</summary>
public class SKBitmap
{
    public int Width { get; private init; }
    public int Height { get; private init; }

    internal string DataUri { get; private init; }

    /// <summary>The bitmap, or null when the bytes are no image of a known format.</summary>
    public static SKBitmap Decode(byte[] buffer)
    {
        var b = buffer ?? [];
        var (width, height, type) = b switch
        {
            [0x89, (byte)'P', (byte)'N', (byte)'G', ..] when b.Length >= 24 => (BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(b.AsSpan(20)), "png"),
            [(byte)'G', (byte)'I', (byte)'F', ..] when b.Length >= 10 => (BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(6)), BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(8)), "gif"),
            [(byte)'B', (byte)'M', ..] when b.Length >= 26 => (BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(18)), Math.Abs(BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(22))), "bmp"),
            [0xFF, 0xD8, ..] => JpegSize(b),
            _ => (0, 0, null),
        };
        return type == null ? null : new SKBitmap { Width = width, Height = height, DataUri = $"data:image/{type};base64,{Convert.ToBase64String(b)}" };
    }

    /// <summary>A JPEG's size, from its first start-of-frame segment.</summary>
    private static (int, int, string) JpegSize(byte[] b)
    {
        for (var i = 2; i + 9 <= b.Length && b[i] == 0xFF; i += 2 + BinaryPrimitives.ReadUInt16BigEndian(b.AsSpan(i + 2)))
            if (b[i + 1] is >= 0xC0 and <= 0xCF and not (0xC4 or 0xC8 or 0xCC))
                return (BinaryPrimitives.ReadUInt16BigEndian(b.AsSpan(i + 7)), BinaryPrimitives.ReadUInt16BigEndian(b.AsSpan(i + 5)), "jpeg");
        return (0, 0, null);
    }
}
