/*
 * A request for a viewer script by Id and ReportId from the route, answered as text/javascript.
 * Unlike the design script request, both ids here are non-nullable.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetViewerScript/{Id}/{ReportId}")]
    [AddHeader(ContentType = "text/javascript")]
    public class GetViewerScript
    {
        public string Id { get; set; }
        public string ReportId { get; set; }
    }
}
