/*
 * A request to export a report, shaped like ExportDashboard except that its three stiweb-prefixed
 * strings are nullable.
 */
using ServiceStack;

using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/ExportReport/{Id}")]
    public class ExportReport
    {
        public string Id { get; set; }
        public string? stiweb_component { get; set; }
        public string? stiweb_action { get; set; }
        public string? stiweb_parameters { get; set; }
    }
}
