namespace Velvobex.Portal.Blazor.Shared.Components.TourGuide.Models
{
    /// <summary>
    /// Computed dimensions of the browser viewport and current page scroll position.
    /// </summary>
    public class ViewportRect
    {
        /// <summary>
        /// Kept apart from RootWidth and RootHeight, which hold the viewport size. No code here
        /// derives one pair from the other, so whoever measures must fill both.
        /// </summary>
        public double Width { get; set; }
        public double Height { get; set; }
        /// <summary>
        /// Current page scroll position, horizontal dimension.
        /// </summary>
        public double ScrollX { get; set; }
        /// <summary>
        /// Current page scroll position, vertical dimension.
        /// </summary>
        public double ScrollY { get; set; }
        /// <summary>
        /// Viewport width, in pixels.
        /// </summary>
        public double RootWidth { get; set; }
        /// <summary>
        /// Viewport height, in pixels.
        /// </summary>
        public double RootHeight { get; set; }
        /// <summary>
        /// Viewport ‘top’ coordinate, relative to the document.
        /// </summary>
        public double RootTop { get; set; }
        /// <summary>
        /// Viewport ‘left’ coordinate, relative to the document.
        /// </summary>
        public double RootLeft { get; set; }
    }
}
