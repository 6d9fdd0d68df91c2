/*
 * Holds guide settings; Padding widens the highlight box on each side, in pixels.
 */
namespace Velvobex.Portal.Blazor.Shared.Components.TourGuide;
public class TourGuideOptions
{
    public int Padding { get; set; } = 5;
}
