/*
 * Defines the GET /LookUp/AssetHierarchyById request for a single AssetHierarchyModel chosen by
 * HierarchyId. Unlike the user-bound queries beside it, it derives straight from QuerySingleton
 * and carries no user context.
 */
using FluentValidation;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/LookUp/AssetHierarchyById", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("Administrator", "Data Administrator", "KingMode", "GodMode")]
    public class GetAssetHierarchyById : QuerySingleton<AssetHierarchyModel>, IQuery<QuerySingleton<AssetHierarchyModel>>
    {
        public string HierarchyId { get; set; }
    }
}
