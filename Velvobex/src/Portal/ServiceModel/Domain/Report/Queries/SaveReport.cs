/*
 * A request that marks the /Report/SaveReport route and carries only the Id from its path.
 */
using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/SaveReport/{Id}")]
    public class SaveReport
    {
        public string Id { get; set; }
    }
}
