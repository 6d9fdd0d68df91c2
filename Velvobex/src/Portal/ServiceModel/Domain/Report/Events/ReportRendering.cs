/*
 * An event recording a report's rendering status, progress and error message, which declares its
 * own Id, Version and TimeStamp.
 */
using System;
using Velvobex.Portal.FrameworkModel.Events;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Events;

[ServiceStack.Velvobex.Authenticate]
[ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator")]
public class ReportRendering : IEvent
{
    public int Progress { get; set; }

    public string Status { get; set; }
    public string ErrorMessage { get; set; }

    public ReportRendering()
    {
        
    }

    /// <summary>
    /// Fills only Id and the three rendering fields; Version stays 0 and TimeStamp stays
    /// default(DateTimeOffset) unless a caller sets them.
    /// </summary>
    public ReportRendering(string id, string status, int progress, string errorMessage)
    {
        Id = id;
        Status = status;
        Progress = progress;
        ErrorMessage = errorMessage;
    }

    public string Id { get; set; }
    public int Version { get; set; }
    public DateTimeOffset TimeStamp { get; set; }
}
