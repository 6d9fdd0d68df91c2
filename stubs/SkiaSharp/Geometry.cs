// Stand-in for SkiaSharp (its points, sizes, rectangles and matrices). The package's native
// libSkiaSharp can't be linked into the WebAssembly build here (that needs the wasm-tools workload
// and Emscripten, which no registry here serves); this assembly records drawing calls as SVG instead.
// Only the members the project calls are here.
using System.Globalization;

namespace SkiaSharp;

public struct SKPoint(float x, float y) : IEquatable<SKPoint>
{
    public static readonly SKPoint Empty;

    public float X { get; set; } = x;
    public float Y { get; set; } = y;

    public bool Equals(SKPoint other) => X == other.X && Y == other.Y;
    public override bool Equals(object obj) => obj is SKPoint p && Equals(p);
    public override int GetHashCode() => HashCode.Combine(X, Y);
    public static bool operator ==(SKPoint a, SKPoint b) => a.Equals(b);
    public static bool operator !=(SKPoint a, SKPoint b) => !a.Equals(b);
}

public struct SKSize(float width, float height)
{
    public float Width { get; set; } = width;
    public float Height { get; set; } = height;
}

public struct SKImageInfo(int width, int height)
{
    public int Width { get; set; } = width;
    public int Height { get; set; } = height;
}

public struct SKRect(float left, float top, float right, float bottom)
{
    public float Left { get; set; } = left;
    public float Top { get; set; } = top;
    public float Right { get; set; } = right;
    public float Bottom { get; set; } = bottom;
    public readonly float Width => Right - Left;
    public readonly float Height => Bottom - Top;
    public readonly float MidX => Left + Width / 2;
    public readonly float MidY => Top + Height / 2;
}

/// <summary>An affine matrix: x' = ScaleX·x + SkewX·y + TransX, y' = SkewY·x + ScaleY·y + TransY.</summary>
public struct SKMatrix
{
    public static readonly SKMatrix Identity = CreateScale(1, 1);

    public float ScaleX { get; set; }
    public float SkewX { get; set; }
    public float TransX { get; set; }
    public float SkewY { get; set; }
    public float ScaleY { get; set; }
    public float TransY { get; set; }

    public static SKMatrix CreateTranslation(float x, float y) => new() { ScaleX = 1, ScaleY = 1, TransX = x, TransY = y };
    public static SKMatrix CreateScale(float x, float y) => new() { ScaleX = x, ScaleY = y };

    /// <summary>first × second: second applies to a point first, then first.</summary>
    public static SKMatrix Concat(SKMatrix first, SKMatrix second) => new()
    {
        ScaleX = first.ScaleX * second.ScaleX + first.SkewX * second.SkewY,
        SkewX = first.ScaleX * second.SkewX + first.SkewX * second.ScaleY,
        TransX = first.ScaleX * second.TransX + first.SkewX * second.TransY + first.TransX,
        SkewY = first.SkewY * second.ScaleX + first.ScaleY * second.SkewY,
        ScaleY = first.SkewY * second.SkewX + first.ScaleY * second.ScaleY,
        TransY = first.SkewY * second.TransX + first.ScaleY * second.TransY + first.TransY,
    };

    public readonly SKMatrix PreConcat(SKMatrix matrix) => Concat(this, matrix);
    public readonly SKMatrix PostConcat(SKMatrix matrix) => Concat(matrix, this);

    public readonly bool TryInvert(out SKMatrix inverse)
    {
        var det = ScaleX * ScaleY - SkewX * SkewY;
        inverse = det == 0 ? default : new SKMatrix
        {
            ScaleX = ScaleY / det,
            SkewX = -SkewX / det,
            SkewY = -SkewY / det,
            ScaleY = ScaleX / det,
            TransX = (SkewX * TransY - ScaleY * TransX) / det,
            TransY = (SkewY * TransX - ScaleX * TransY) / det,
        };
        return det != 0;
    }

    public readonly SKPoint MapPoint(SKPoint point) =>
        new(ScaleX * point.X + SkewX * point.Y + TransX, SkewY * point.X + ScaleY * point.Y + TransY);

    /// <summary>The SVG transform attribute value of this matrix.</summary>
    internal readonly string ToSvg() => $"matrix({Svg.N(ScaleX)} {Svg.N(SkewY)} {Svg.N(SkewX)} {Svg.N(ScaleY)} {Svg.N(TransX)} {Svg.N(TransY)})";
}

internal static class Svg
{
    public static string N(float value) => value.ToString("0.######", CultureInfo.InvariantCulture);
}
