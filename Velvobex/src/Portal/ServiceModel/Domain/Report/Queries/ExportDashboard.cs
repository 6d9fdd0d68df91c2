/*
 * A request to export a dashboard, with Id taken from the route and three stiweb-prefixed strings
 * that bind by those exact names.
 */
using ServiceStack;

using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/ExportDashboard/{Id}")]
    public class ExportDashboard
    {
        public string Id { get; set; }
        public string stiweb_component { get; set; }
        public string stiweb_action { get; set; }
        public string stiweb_parameters { get; set; }
    }
}
