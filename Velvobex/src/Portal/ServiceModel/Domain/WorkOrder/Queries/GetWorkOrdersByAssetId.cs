/*
 * GET /WorkOrder/GetWorkOrdersByAssetId query returning a QueryList of WorkOrderModel to
 * authenticated users holding either listed role, with OR as its default term.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;
using ServiceStack;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    [Route("/WorkOrder/GetWorkOrdersByAssetId", HttpMethods.Get)]
    [Authenticate]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetWorkOrdersByAssetId :
        QueryData<WorkOrderModel>,
        IQuery<QueryList<WorkOrderModel>>,
        IUserBoundMessage
    {
        /// <summary>
        /// The model's type field is named Type, not WorkOrderType, so this does not match it by
        /// name; AssetId does match WorkOrderModel.AssetId.
        /// </summary>
        public WorkOrderType? WorkOrderType { get; set; }
        public string AssetId { get; set; }
        public UserContext Context { get; set; }
    }
}
