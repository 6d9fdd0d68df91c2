/*
 * Carries the id and name of a pick-list entry event.
 */
namespace Velvobex.Portal.ServiceModel.Objects
{
    public interface IPickListEvent
    {
        string Id { get; set; }
        string Name { get; set; }
    }
}
