/*
 * Turns a notification request into a Notification model and raises it to subscribers; with none,
 * nothing is shown.
 */
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using System;

namespace Velvobex.Portal.Blazor.Shared.Components.Notification.Services
{
    public class NotificationService : INotificationService
    {
        public event Action<Models.Notification> OnShowNotification;

        public void ShowNotification(NotificationType notificationType, string body, int timeout = 2500)
        {
            // A timeout of 0 makes the notification static and sets it to expire at
            // DateTime.MaxValue; any other value makes it expire that many milliseconds from now.
            if (OnShowNotification != null)
                OnShowNotification(new Models.Notification
                {
                    Body = body,
                    Timeout = timeout,
                    Type = notificationType,
                    Static = timeout == 0,
                    Expires = (timeout == 0) ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(timeout)
                });
        }
    }
}
