/*
 * Serializable description of one widget placed on a page: title, grid position and size, display
 * options, an optional publish window and the widget object itself. A new instance defaults to the
 * title "New Widget", a size of 4 by 4 and MakeWidget set to true.
 */
using Microsoft.AspNetCore.Components;
using ServiceStack;
using System;
using System.Runtime.Serialization;

namespace Velvobex.Portal.Blazor.Shared.Components.Widgets
{
    public class WidgetInstance
    {
        public WidgetInstance()
        {
            Title = "New Widget";
            Width = 4;
            Height = 4;
            MakeWidget = true;
        }
        public bool AllowAnonymous { get; set; }
        public string Title { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string Alignment { get; set; }
        public string Icon { get; set; }
        public string Link { get; set; }
        public bool Editable { get; set; }

        public bool IsVisible
        {
            get
            {
                // The clock is read once, so both bounds are checked against the same instant. An
                // unset Publish or Expires falls back to that instant and always passes. Example:
                // with Publish unset and Expires yesterday, now <= now holds but yesterday >= now
                // fails, so the widget is hidden.
                var rightNow = DateTimeOffset.Now;
                return Publish.GetValueOrDefault(rightNow) <= rightNow && Expires.GetValueOrDefault(rightNow) >= rightNow;
            }
        }
        [Parameter]
        public DateTimeOffset? Publish { get; set; }
        [Parameter]
        public DateTimeOffset? Expires { get; set; }
        /// <summary>
        /// Excluded from data-contract serialization, so it is not saved and is reset by the
        /// constructor when the object is recreated.
        /// </summary>
        [IgnoreDataMember]
        public bool MakeWidget { get; set; }
        public object Instance { get; set; }
    }
}
