/*
 * Defines the GET /Asset/Hierarchies request, which returns a list of AssetHierarchyModel rows
 * through the QueryData base. Its query conditions are joined with Or rather than And, and it is
 * open to signed-in users holding any of four listed roles.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Asset/Hierarchies", "GET")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Administrator", "KingMode", "Asset Hierarchy")]
    public class GetAdminAssetHierarchies : QueryData<AssetHierarchyModel>, IQuery<QueryList<AssetHierarchyModel>>, IUserBoundMessage
    {
        [Ignore]
        public string CustomerId { get; set; }
        public UserContext Context { get; set; }
    }
}
