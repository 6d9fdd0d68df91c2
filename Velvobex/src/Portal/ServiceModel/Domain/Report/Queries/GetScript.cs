/*
 * An empty request that marks the /Report/GetScript route and has no properties.
 */
using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetScript")]
    public class GetScript { }
}
