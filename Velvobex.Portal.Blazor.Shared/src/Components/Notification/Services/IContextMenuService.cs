/*
 * Contract for showing a context menu at x, y coordinates with a component Type and its
 * parameters, and for hiding it, each with its own event.
 */
using System;
using System.Collections.Generic;
using Velvobex.Portal.Blazor.Shared.Components.ContextMenu.Models;

namespace Velvobex.Portal.Blazor.Shared.Components.Notification.Services
{
	public interface IContextMenuService
	{
		event Action<ContextMenu.Models.ContextMenu> OnShowContextMenu;
		event Action OnHideMenu;
		void ShowMenu(double x, double y, Type content, Dictionary<string, object> parameters);
		void HideMenu();
	}
}
