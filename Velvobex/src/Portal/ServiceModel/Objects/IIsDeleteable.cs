/*
 * Exposes an optional deletion timestamp for objects that can be deleted.
 */
namespace Velvobex.Portal.ServiceModel.Objects
{
    public interface IIsDeleteable
    {
        DateTime? Deleted { get; }
    }
}
