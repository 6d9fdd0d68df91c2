/*
 * GET /WorkOrder/GetWorkOrderDetail request for one WorkOrderModel wrapped in a QuerySingleton,
 * allowed for authenticated users holding any of five roles. Its only constructor takes the work
 * order id, so code cannot create the request without one.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    [Route("/WorkOrder/GetWorkOrderDetail", HttpMethods.Get)]
    [Authenticate]
    [RequiresAnyRole("GodMode", "Self Service Work Orders", "KingMode", "Administrator", "Data Administrator")]
    public class GetWorkOrderDetail : UserBoundPortalQuery<QuerySingleton<WorkOrderModel>>
    {
        public GetWorkOrderDetail(string id)
        {
            Id = id;
        }

        public string Id { get; set; }
    }
}
