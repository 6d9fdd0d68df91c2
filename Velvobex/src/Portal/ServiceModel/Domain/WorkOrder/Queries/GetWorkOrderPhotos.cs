/*
 * GET /WorkOrder/GetWorkOrderPhotos/{WorkOrderId} query over WorkOrderPhotoModel, answered with a
 * QueryList. The path segment binds to WorkOrderId, which has the same name as the model's
 * WorkOrderId field, so photos are picked by their owning work order.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    [Route("/WorkOrder/GetWorkOrderPhotos/{WorkOrderId}", HttpMethods.Get)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetWorkOrderPhotos
        : QueryData<WorkOrderPhotoModel>,
        IQuery<QueryList<WorkOrderPhotoModel>>,
        IUserBoundMessage
    {
        public string WorkOrderId { get; set; }
        public UserContext Context { get; set; }
    }
}
