/*
 * Defines the GET /Asset/GetAssetProjects request, a QueryData list query that returns
 * ProjectModelLight rows for the hierarchy named in HierarchyId. It implements IUserBoundMessage
 * directly, so it declares its own Context property next to a CustomerId marked Ignore.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Asset/GetAssetProjects", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Asset Hierarchy")]
    public class GetAssetProjects : QueryData<ProjectModelLight>, IQuery<QueryList<ProjectModelLight>>, IUserBoundMessage
    {
        [Ignore]
        public string CustomerId { get; set; }
        public string HierarchyId { get; set; }
        public UserContext Context { get; set; }
    }
}
