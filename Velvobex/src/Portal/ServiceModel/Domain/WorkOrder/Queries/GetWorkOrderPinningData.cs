/*
 * GET /WorkOrder/WorkOrderPinningData/{Id} request whose path segment fills Id, answered with one
 * string wrapped in a ScalarResponse. It does not derive from QueryData, and Administrator is
 * among its three allowed roles.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using ServiceStack;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    [Route("/WorkOrder/WorkOrderPinningData/{Id}", HttpMethods.Get)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode", "Administrator")]
    public class GetWorkOrderPinningData :
        IQuery<ScalarResponse<string>>
    {
        public string Id { get; set; }
    }
}
