/*
 * Defines the authenticated GET /GetAssetByBarcode request, which asks for a single AssetModel
 * matching the given Barcode. It is bound to the calling user through UserBoundPortalQuery and
 * limited to two roles.
 */
using ServiceStack;

using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/GetAssetByBarcode", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetAssetByBarcode : UserBoundPortalQuery<QuerySingleton<AssetModel>>
    {
        public string Barcode { get; set; }
    }
}
