/*
 * Shows pop-up notifications from the notification service over the wrapped content and cascades
 * that service to descendants. Each notification raised through the service's event is appended to
 * a list and rendered as a bar whose class reflects its type and whether it times out. A 100 ms
 * timer is created on the first notification and disposed once the list empties. On each tick it
 * advances each bar's progress animation, removes expired entries and rescales the remaining bars
 * to their remaining time.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Notification
{
    public class CascadingNotification : ComponentBase
    {
        [Inject]
        private INotificationService NotificationService { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        /// <summary>
        /// Read during rendering and changed by both the service event and the timer callback; the
        /// timer callback changes it only inside InvokeAsync.
        /// </summary>
        private List<Models.Notification> _notifications = new ();
        private System.Threading.Timer timer;
        protected override Task OnInitializedAsync()
        {
            NotificationService.OnShowNotification += OnShowNotification;
            return base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<INotificationService>>(0);
            builder.AddAttribute(1, "Value", NotificationService);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content =>
            {
                if (_notifications.Any())
                {
                    content.OpenElement(3, "div");
                    content.AddAttribute(4, "id", "noty_layout__topRight");
                    content.AddAttribute(5, "class", "noty_layout");

                    foreach (var notification in _notifications)
                    {
                        content.OpenElement(6, "div");
                        content.AddAttribute(7, "class", $"noty_bar noty_type__{notification.Type.ToString().ToLower()} noty_theme__limitless noty_close_with_click {(notification.Static ? "" : "noty_has_timeout noty_has_progressbar")}");
                        // A click only moves Expires to now; the next timer tick removes the
                        // notification and rescales the others.
                        content.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CloseNotification(notification)));

                        content.OpenElement(9, "div");
                        content.AddAttribute(10, "class", "noty_body");
                        // Body is emitted as raw HTML, not encoded.
                        content.AddContent(11, (MarkupString)notification.Body);
                        content.CloseElement();

                        if (!notification.Static)
                        {
                            // New bars have Reset true and Show false, so the first render draws
                            // them at full width with no transition. Later renders give them a
                            // linear transition lasting Timeout ms, and once Progress drops to 0
                            // the width shrinks over that time.
                            if (notification.Reset && !notification.Show)
                            {
                                content.OpenElement(12, "div");
                                content.AddAttribute(13, "class", "noty_progressbar");
                                content.AddAttribute(14, "style", $"width: {notification.Progress}%;");
                                content.CloseElement();
                            }
                            else
                            {
                                content.OpenElement(15, "div");
                                content.AddAttribute(16, "class", "noty_progressbar");
                                content.AddAttribute(17, "style", $"transition: width {notification.Timeout}ms linear 0s; width: {notification.Progress}%;");
                                content.CloseElement();
                            }
                        }

                        content.CloseElement();
                    }

                    content.CloseElement();
                }

                content.AddContent(18, ChildContent);
            }));
            builder.CloseComponent();
        }

        private void OnShowNotification(Models.Notification notification)
        {  
            _notifications.Add(notification);
            if (timer == null)
                timer = new System.Threading.Timer(TimerEvent, new AutoResetEvent(false), 0, 100);
            StateHasChanged();
        }

        private void CloseNotification(Models.Notification notification)
        {
            notification.Expires = DateTime.UtcNow;
        }

        /// <summary>
        /// Fires on a thread-pool thread every 100 ms and runs its work on the renderer's
        /// dispatcher: it starts bar animations, drops expired pop-ups and rescales the rest.
        /// </summary>
        private async void TimerEvent(object stateInfo)
        {
            await InvokeAsync(async () =>
            {
            var render = false;
            var reset = false;

            // Trace for a new bar at Progress 100. On the first tick Show is false, so Progress
            // stays 100 and Show becomes true. On the second tick Show is true, so Progress
            // becomes 0 and the shrink starts. Bars already at 0 are skipped.
            foreach (var notification in _notifications.Where(n => n.Progress > 0))
            {
                if (notification.Show)
                    notification.Progress = 0;

                notification.Reset = false;
                notification.Show = true;

                render = true;
            }

            // ToArray takes a snapshot of the expired entries, so removing them does not change
            // the list being enumerated. Static notifications expire at DateTime.MaxValue and
            // leave only when clicked.
            foreach(var notification in _notifications.Where(n => n.Expires < DateTime.UtcNow).ToArray())
            {
                _notifications.Remove(notification);
                reset = true;
                render = true;
            }

            if (reset)
            {
                foreach(var notification in _notifications)
                {
                    notification.ResetProgress();
                }

                render = true;
            }

            if (render)
                StateHasChanged();

            // Disposing and nulling the timer lets the next OnShowNotification start a fresh one.
            if (_notifications.Any() == false && timer != null)
            {
                await timer.DisposeAsync();
                timer = null;
            }
            });
        }
    }
}
