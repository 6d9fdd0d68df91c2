/*
 * Records that a user asked for a report render, with the output type, optional parameters held as
 * one string and whether to wait for the render. Only signed-in users in one of four roles may use
 * it.
 */
using FrameworkEvents = Velvobex.Portal.FrameworkModel.Events;

using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Events
{
    [RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator")]
    [Authenticate]
    public class ReportRenderCreated : FrameworkEvents.IEvent
    {
        public string UserId { get; set; }
        public string ReportId { get; set; }
        public string Type { get; set; }
        public string? Parameters { get; set; }
        public bool WaitForRender { get; set; }

        public ReportRenderCreated() { }

        /// <summary>
        /// Arguments arrive as id, reportId, userId, which differs from the property order. Version
        /// and TimeStamp keep their defaults unless they are set afterwards.
        /// </summary>
        public ReportRenderCreated(string id, string reportId, string userId,
            string type, string? parameters, bool waitForRender)
        {
            this.Id = id;
            this.UserId = userId;
            this.ReportId = reportId;
            this.Type = type;
            this.Parameters = parameters;
            this.WaitForRender = waitForRender;
        }

        public string Id { get; set; }
        public int Version { get; set; }
        public DateTimeOffset TimeStamp { get; set; }
    }
}
