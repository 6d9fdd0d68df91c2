/*
 * GET /WorkOrder/GetWorkOrders query over WorkOrderModel, answered with a QueryList for
 * authenticated users holding either listed role. BuildingId and Category match model fields and
 * are combined with OR, while the model's Ensure-tagged Status and UserId conditions stay
 * mandatory.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;
using ServiceStack;
using ServiceStack.DataAnnotations;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    [Route("/WorkOrder/GetWorkOrders", HttpMethods.Get)]
    [Authenticate]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetWorkOrders :
        QueryData<WorkOrderModel>,
        IQuery<QueryList<WorkOrderModel>>,
        IUserBoundMessage
    {
        public string BuildingId { get; set; }
        public string Category { get; set; }

        [Ignore]
        public UserContext Context { get; set; }
        /// <summary>
        /// No WorkOrderModel field has this name.
        /// </summary>
        public bool AllTasks { get; set; }
    }
}
