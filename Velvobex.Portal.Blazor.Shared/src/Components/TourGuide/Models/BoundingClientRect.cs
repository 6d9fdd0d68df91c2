/*
 * Holds the rectangle, viewport, scroll and body sizes that the JavaScript bounding-rectangle call
 * returns.
 */
namespace Velvobex.Portal.Blazor.Shared.Components.TourGuide.Models;
public class BoundingClientRect
    {
        public double? X { get; set; }
        public double? Y { get; set; }
        public double? Width { get; set; }
        public double? Height { get; set; }
        public double? Top { get; set; }
        public double? Right { get; set; }
        public double? Bottom { get; set; }
        public double? Left { get; set; }
        /// <summary>
        /// These View and Scroll members are not nullable, so an absent JSON value reads as 0
        /// instead of null.
        /// </summary>
        public double ViewTop { get; set; }
        public double ViewRight { get; set; }
        public double ViewBottom { get; set; }
        public double ViewLeft { get; set; }
        public double ScrollX { get; set; }
        public double ScrollY { get; set; }
        public double? ViewWidth { get; set; }
        public double? ViewHeight { get; set; }
        public double? BodyWidth { get; set; }
        public double? BodyHeight { get; set; }
    }
