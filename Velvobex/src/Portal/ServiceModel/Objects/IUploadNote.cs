/*
 * Carries the text of a note being uploaded.
 */
namespace Velvobex.Portal.ServiceModel.Objects
{
    public interface IUploadNote
    {
        string Note { get; set; }
    }
}
