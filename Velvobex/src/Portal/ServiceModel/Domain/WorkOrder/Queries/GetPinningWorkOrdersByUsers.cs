/*
 * A GET request for the work orders pinned on one drawing of a level, for the listed users.
 * DefaultTerm Or makes AutoQuery join the filter conditions with OR rather than AND.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    /// <summary>
    /// The pinning work orders of the given users on one drawing of a level.
    /// </summary>
    [Route("/WorkOrder/GetPinningWorkOrdersByUsers", "GET")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode", "Administrator")]
    public class GetPinningWorkOrdersByUsers : QueryData<WorkOrderModel>, IQuery<QueryList<WorkOrderModel>>, IUserBoundMessage
    {
        /// <summary>
        /// The route has no placeholders, so JsonHttpClient puts each set id in the query string
        /// and leaves out the null ones.
        /// </summary>
        public string ProjectId { get; set; }
        public string DocumentId { get; set; }
        public string BuildingId { get; set; }
        public string LevelId { get; set; }
        /// <summary>
        /// JsonHttpClient leaves an empty list out and writes a filled one in JSV, e.g. [a,b].
        /// </summary>
        public List<string> Users { get; set; }
        public UserContext Context { get; set; }
    }
}
