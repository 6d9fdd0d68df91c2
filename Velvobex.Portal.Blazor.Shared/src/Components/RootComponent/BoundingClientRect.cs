/*
 * Holds an element's position and size as returned by a script call, filled by JSON
 * deserialization matching property names.
 */
namespace Velvobex.Portal.Blazor.Shared.Components.RootComponent
{
    /// <summary>
    /// Result of the JS call to "element.getBoundingClientRect()"
    /// </summary>
    public class BoundingClientRect
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public double Left { get; set; }
        /// <summary>
        /// These two stay 0 unless the script returning this object supplies them.
        /// </summary>
        public double OffsetTop { get; set; }
        public double OffsetLeft { get; set; }
    }
}
