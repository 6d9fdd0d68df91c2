/*
 * A GET-only query returning a report's JSON as a string by Id, with the response marked
 * application/json. It is limited to signed-in users in four roles.
 */
using FrameworkQueries = Velvobex.Portal.FrameworkModel.Queries;

using ServiceStack;
using ServiceStack.Velvobex;

using ReportModels = Velvobex.Portal.ServiceModel.Domain.Report.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetReportJson/{Id}", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator")]
    [AddHeader(ContentType = "application/json")]
    [Authenticate]
    public class GetReportJson : FrameworkQueries.IQuery<string>
    {
        public string Id { get; set; }
    }
}
