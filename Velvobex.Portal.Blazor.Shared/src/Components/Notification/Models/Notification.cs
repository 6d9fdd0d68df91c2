/*
 * Pop-up notification state: how long it lasts, when it expires, and the percentage width and two
 * flags that drive its progress bar animation.
 */
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using System;

namespace Velvobex.Portal.Blazor.Shared.Components.Notification.Models
{
    public class Notification
    {
        public Notification()
        {
            Timeout = 2500;
            Expires = DateTime.UtcNow.AddMilliseconds(Timeout);
            Progress = 100;
            Reset = true;
            Show = false;
        }

        public int Timeout { get; set; }

        public DateTime Expires { get; set; }

        public int Progress { get; set; }

        public bool Reset { get; set; }

        public bool Show { get; set; }

        public string Body { get; set; }

        public NotificationType Type { get; internal set; }

        public bool Static { get; internal set; }

        public void ResetProgress()
        {
            if (Static)
                return;

            var now = DateTime.UtcNow;
            var timeOutLeft = Convert.ToInt32(Expires.Subtract(now).TotalMilliseconds);

            // The decimal cast keeps 100 / Timeout from becoming integer division. Timeout 2500
            // with 1000 ms left gives Progress 40 and Timeout 1000. Static notifications return
            // before their Timeout of 0 reaches the division.
            Progress = Convert.ToInt32((decimal)100 / Timeout * timeOutLeft);
            Timeout = timeOutLeft;
            Show = false;
            Reset = true;
        }
    }
}
