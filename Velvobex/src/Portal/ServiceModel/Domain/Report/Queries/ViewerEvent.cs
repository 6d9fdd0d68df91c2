/*
 * An empty request that marks the /Report/ViewerEvent route and has no properties.
 */
using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/ViewerEvent")]
    public class ViewerEvent { }
}
