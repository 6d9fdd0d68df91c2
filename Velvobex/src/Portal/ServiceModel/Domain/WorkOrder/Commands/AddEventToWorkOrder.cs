/*
 * Request message posted to /WorkOrder/AddEventToWorkOrder, accepted only from authenticated users
 * holding at least one of the two listed roles; AddEventToWorkOrderValidator checks its fields
 * before use.
 */
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    // Payload to add an Event to a WorkOrder
    [Route("/WorkOrder/AddEventToWorkOrder", HttpMethods.Post)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class AddEventToWorkOrder :
        UserBoundPortalCommand,
        ICreateEvent
    {
        public string ObjectId { get; set; } // this is the workorderId
        /// <summary>
        /// The validator requires EventId but never checks Event, so a request can carry an id with
        /// empty event text.
        /// </summary>
        public string Event { get; set; }
        public string Notes { get; set; }
        public string EventId { get; set; }
    }
}
