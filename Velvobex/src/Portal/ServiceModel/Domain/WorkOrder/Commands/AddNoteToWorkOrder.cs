/*
 * Request message posted to /WorkOrder/AddNoteToWorkOrder with the note text, open to
 * authenticated users holding either listed role; AddNoteToWorkOrderValidator requires the note
 * and the Id inherited from the base type.
 */
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    // Payload to add a note to a WorkOrder
    [Route("/WorkOrder/AddNoteToWorkOrder", HttpMethods.Post)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class AddNoteToWorkOrder
        : UserBoundPortalCommand,
        IUploadNote
    {
        public string Note { get; set; }
    }
}
