/*
 * Request for a context menu: its pixel position, the component type to render, and the parameters
 * passed to that component.
 */
using System;
using System.Collections.Generic;
using System.Timers;

namespace Velvobex.Portal.Blazor.Shared.Components.ContextMenu.Models
{
    public class ContextMenu
    {

        public double X { get; set; }

        public double Y { get; set; }

        public Type Content { get; set; }

        public Dictionary<string, object> Parameters { get; set;}
    }
}
