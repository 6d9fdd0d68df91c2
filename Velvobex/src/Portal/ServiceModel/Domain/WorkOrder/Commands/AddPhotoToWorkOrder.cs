/*
 * Request message posted to /WorkOrder/AddPhotoToWorkOrder, carrying raw image bytes, free-text
 * notes and a picture type, and accepted only from authenticated users holding either listed role.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    // Payload to add a photo to a WorkOrder
    [Route("/WorkOrder/AddPhotoToWorkOrder", HttpMethods.Post)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class AddPhotoToWorkOrder :
        UserBoundPortalCommand,
        IUploadPhoto
    {
        public byte[] Photo { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// The whole PictureTypeModel travels with the request rather than only its Code or Id.
        /// </summary>
        public PictureTypeModel PictureType { get; set; }
    }
}
