/*
 * A query for a report's parameters, returned as ReportParameter models, taking ReportId from the
 * route and optional parameters as one string. Only signed-in users in four roles may call it.
 */
using System.Collections.Generic;
using FrameworkQueries = Velvobex.Portal.FrameworkModel.Queries;

using ServiceStack;
using ServiceStack.Velvobex;

using ReportModels = Velvobex.Portal.ServiceModel.Domain.Report.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetReportParameters/{ReportId}")]
    [RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator" )]
    [Authenticate]
    public class GetReportParameters : FrameworkQueries.IQuery<List<ReportModels.ReportParameter>>
    {
        public string ReportId { get; set; }
        public string? Parameters { get; set; }
    }
}
