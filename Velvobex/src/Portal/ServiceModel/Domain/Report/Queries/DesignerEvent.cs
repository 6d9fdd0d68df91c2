/*
 * An empty request that marks the /Report/DesignerEvent route and carries no properties of its
 * own.
 */
using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/DesignerEvent")]
    public class DesignerEvent { }
}
