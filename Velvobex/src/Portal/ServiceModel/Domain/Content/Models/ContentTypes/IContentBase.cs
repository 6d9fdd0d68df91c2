/*
 * Exposes a content item's URL and whether that URL is external.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes
{
    public interface IContentBase
    {
        string Url { get; }
        bool External { get; }
    }
}
