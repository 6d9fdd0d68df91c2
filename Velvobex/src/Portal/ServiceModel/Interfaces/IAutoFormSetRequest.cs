/*
 * Carries the model instance an auto form submits for saving.
 */
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Interfaces
{
    public interface IAutoFormSetRequest<TModel> where TModel : class, new()
    {
        TModel Model { get; set; }
    }
}
