/*
 * Contract pairing a ShowNotification call with an OnShowNotification event that carries
 * Notification models; the timeout defaults to 2500.
 */
using System;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Models;

namespace Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces
{
	public interface INotificationService
	{
		event Action<Models.Notification> OnShowNotification;
		void ShowNotification(NotificationType notificationType, string body, int timeout = 2500);
	}

	public enum NotificationType
	{
		Error,
		Success,
		Info,
		Alert
	}
}
