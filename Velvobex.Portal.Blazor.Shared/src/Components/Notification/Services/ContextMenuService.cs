/*
 * Relays context-menu show and hide requests to whichever components subscribe to its two events.
 */
using Velvobex.Portal.Blazor.Shared.Components.ContextMenu.Models;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using System;
using System.Collections.Generic;

namespace Velvobex.Portal.Blazor.Shared.Components.Notification.Services
{
    public class ContextMenuService : IContextMenuService
    {
        public event Action<Components.ContextMenu.Models.ContextMenu> OnShowContextMenu;

        public event Action OnHideMenu;

        public void ShowMenu(double x, double y, Type content, Dictionary<string, object> parameters)
        {
            // Wraps the position, component type and parameters in a ContextMenu model; with no
            // subscriber, the request is dropped.
            if (OnShowContextMenu != null)
                OnShowContextMenu(new Components.ContextMenu.Models.ContextMenu
                {
                    X = x,
                    Y = y,
                    Content = content,
                    Parameters = parameters
                });
     
        }

        public void HideMenu()
        {
            OnHideMenu?.Invoke();
        }
    }
}
