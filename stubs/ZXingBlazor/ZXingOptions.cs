// Stand-in for ZXingBlazor: the options a barcode scan is asked with.
namespace ZXingBlazor.Components;

public enum BarcodeFormat
{
    QR_CODE,
}

public class ZXingOptions
{
    /// <summary>Stop after the first code read.</summary>
    public bool Decodeonce { get; set; }

    /// <summary>Read any barcode format rather than only those in formats.</summary>
    public bool DecodeAllFormats { get; set; }

    public List<BarcodeFormat> formats { get; set; }
}
