/*
 * A GET-only query for a rendered report as bytes by Id, with optional parameters held as one
 * string. Unlike the designer queries, it also admits the three Insight roles, for seven roles in
 * all.
 */
using FrameworkQueries = Velvobex.Portal.FrameworkModel.Queries;

using Velvobex.Portal.ServiceModel.Messages;

using ServiceStack;
using ServiceStack.Velvobex;

using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetRenderedReport/{Id}", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
    [Authenticate]
    public class GetRenderedReport : FrameworkQueries.IQuery<byte[]>
    {
        public string Id { get; set; }
        public string? Parameters { get; set; }
    }
}
