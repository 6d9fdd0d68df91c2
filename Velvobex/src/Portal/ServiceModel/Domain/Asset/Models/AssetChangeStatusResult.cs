/*
 * Carries the result of an asset status change as a count and an error message.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models
{
    public class AssetChangeStatusResult
    {
        public int Count { get; set; }
        public string Error { get; set; }
    }
}
