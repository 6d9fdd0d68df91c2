/*
 * GET /WorkOrder/GetUsersWithPinningWorkOrders query over UserModel, answered with a QueryList and
 * open to authenticated users holding any of three roles. DefaultTerm Or asks that its ProjectId,
 * DocumentId, BuildingId and LevelId conditions be combined with OR.
 * GetUsersWithPinningWorkOrdersValidator requires all four of them to be non-null.
 */
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    [Route("/WorkOrder/GetUsersWithPinningWorkOrders", "GET")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode", "Administrator")]
    public class GetUsersWithPinningWorkOrders
        :
            QueryData<UserModel>,
            IQuery<QueryList<UserModel>>,
            IUserBoundMessage
    {
        public string ProjectId { get; set; }
        public string DocumentId { get; set; }
        public string BuildingId { get; set; }
        public string LevelId { get; set; }
        public UserContext Context { get; set; }
    }
}
