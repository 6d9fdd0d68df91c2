/*
 * Picture type with a Code and a Name; WorkOrderPhotoModel keeps both values as plain strings.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class PictureTypeModel : PortalModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
