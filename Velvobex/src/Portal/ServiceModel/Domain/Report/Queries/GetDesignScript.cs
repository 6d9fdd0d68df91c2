/*
 * A request for a script by Id and ReportId from the route, answered with a text/javascript
 * content type header. Both ids are nullable.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetDesignScript/{Id}/{ReportId}")]
    [AddHeader(ContentType = "text/javascript")]
    public class GetDesignScript
    {
        public string? Id { get; set; }
        public string? ReportId { get; set; }
    }
}
