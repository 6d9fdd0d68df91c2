/*
 * Photo entry holding raw image bytes plus details text, linked to a work order, an asset and a
 * customer by string ids. Its picture type is kept as separate name and code strings rather than a
 * PictureTypeModel.
 */
using Velvobex.Portal.ServiceModel.Objects;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class WorkOrderPhotoModel : PortalModel
    {
        public DateTimeOffset? Created { get; set; }
        public byte[] Picture { get; set; }
        public string PictureDetails { get; set; }
        public string PictureType { get; set; }
        public string PictureTypeCode { get; set; }
        public string WorkOrderId { get; set; }
        
        public string AssetId { get; set; }

        public string CustomerId { get; set; }
    }
}
