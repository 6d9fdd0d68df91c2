/*
 * A POST-only query, answered with a string, for data behind a report. It carries the report Id
 * from the route plus an optional command, connection details, data source, database, query text
 * and event name.
 */
using FrameworkQueries = Velvobex.Portal.FrameworkModel.Queries;

using ServiceStack;
using ServiceStack.Velvobex;

using ReportModels = Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetReportData/{Id}", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator")]
    [Authenticate]
    public class GetReportData : FrameworkQueries.IQuery<string>
    {
        public string Id { get; set; }
        public string? Command { get; set; }
        public string? Connection { get; set; }
        public string? ConnectionString { get; set; }
        public string? DataSource { get; set; }
        public string? Database { get; set; }
        public string? Event { get; set; }
        public string? QueryString { get; set; }
        /// <summary>
        /// Timeout is a long here, while CommandJson uses an int.
        /// </summary>
        public long Timeout { get; set; }
    }
}
