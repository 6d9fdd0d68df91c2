using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    /// <summary>A photo sent with a new work order.</summary>
    public class WorkOrderPhoto : IUploadPhoto
    {
        public PictureTypeModel PictureType { get; set; }
        public byte[] Photo { get; set; }
        public string Notes { get; set; }
    }
}
