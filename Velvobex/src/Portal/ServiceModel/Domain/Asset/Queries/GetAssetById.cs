/*
 * Defines the authenticated GET /GetAssetById request, which asks for a single AssetModel by its
 * string Id. It is bound to the calling user through UserBoundPortalQuery and limited to two
 * roles.
 */
using ServiceStack;
using Velvobex.Portal.ServiceModel.Types;

using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;

using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/GetAssetById", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetAssetById : UserBoundPortalQuery<QuerySingleton<AssetModel>>
    {
        public string Id { get; set; }
    }
}
