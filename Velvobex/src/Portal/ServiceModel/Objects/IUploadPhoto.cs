/*
 * Carries an uploaded photo's picture type, raw image bytes and its notes.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;

namespace Velvobex.Portal.ServiceModel.Objects
{
    public interface IUploadPhoto
    {
        public PictureTypeModel PictureType { get; set; }
        public byte[] Photo { get; set; }
        public string Notes { get; set; }
    }
}
