/*
 * Carries a progress update for a report: a status, a progress number and an error message, keyed
 * by Id, together with an expected version number.
 */
using System;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Commands
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator")]
    public class ReportProgressRequest : PortalCommand
    {
        public int Progress { get; set; }

        public string Status { get; set; }
        public string ErrorMessage { get; set; }

        public int ExpectedVersion { get; set; }

        public ReportProgressRequest()
        {
            
        }

        /// <summary>
        /// The argument order (id, status, progress, errorMessage) matches the ReportRendering
        /// constructor, and ExpectedVersion is left at 0.
        /// </summary>
        public ReportProgressRequest(string id, string status, int progress, string errorMessage)
        {
            Id = id;
            Progress = progress;
            Status = status;
            ErrorMessage = errorMessage;
        }
    }
}
