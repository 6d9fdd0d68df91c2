/*
 * GET /WorkOrder/GetWorkOrderEventTypes query that returns a QueryList of WorkOrderEventTypeModel
 * to authenticated users holding either listed role. It declares no filter properties of its own,
 * only the UserContext that IUserBoundMessage requires.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    [Route("/WorkOrder/GetWorkOrderEventTypes", HttpMethods.Get)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetWorkOrderEventTypes : QueryData<WorkOrderEventTypeModel>,
        IQuery<QueryList<WorkOrderEventTypeModel>>,
        IUserBoundMessage
    {
        public UserContext Context { get; set; }
    }
}
