/*
 * Carries the id of the record an auto form loads.
 */
namespace Velvobex.Portal.ServiceModel.Interfaces
{
    public interface IAutoFormGetRequest
    {
        string Id { get; set; }
    }
}
