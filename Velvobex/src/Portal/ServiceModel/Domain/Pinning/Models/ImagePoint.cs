using System.Runtime.Serialization;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;

namespace Velvobex.Portal.Blazor.Shared.Components.ImageViewer;

/// <summary>
/// A pin on a drawing. X/Y is where the pin points; AlternateX/AlternateY is where its label is
/// drawn when icons are not scaled (it starts at the pin itself).
/// </summary>
public class ImagePoint
{
    public ImagePoint(float x, float y)
    {
        Id = Guid.NewGuid().ToString();
        X = AlternateX = x;
        Y = AlternateY = y;
    }

    public string Id { get; set; }
    public float X { get; set; }
    public float Y { get; set; }
    public float AlternateX { get; set; }
    public float AlternateY { get; set; }
    public float Scale { get; set; } = 1f;
    public string Text { get; set; }
    public string PinNumber { get; set; }
    public string Colour { get; set; }
    public string SurveyHeaderId { get; set; }
    public PinTemplateModel PinTemplate { get; set; }

    /// <summary>The number of the layer the pin is on.</summary>
    public int Layer { get; set; }
    public DateTimeOffset Created { get; set; }
    public DateTimeOffset? Deleted { get; set; }
}
