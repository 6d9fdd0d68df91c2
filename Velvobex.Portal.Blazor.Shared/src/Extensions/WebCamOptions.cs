/*
 * Settings for webcam capture: video and canvas element IDs, width (default 320) and filter.
 */
namespace Velvobex.Portal.Blazor.Shared.Extensions
{
    public class WebCamOptions
    {
        public string VideoID { get; set; }
        public string CanvasID { get; set; }
        public int Width { get; set; } = 320;
        public string Filter { get; set; }
    }
}
