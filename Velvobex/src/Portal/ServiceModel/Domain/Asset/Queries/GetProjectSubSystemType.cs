/*
 * Defines the GET /Asset/GetProjectSubSystemType request for a single ProjectSubSystemTypeModel,
 * picked by building, sub-system type and project identifiers. It derives from QuerySingleton and
 * implements IUserBoundMessage itself, so it holds its own Context next to a CustomerId marked
 * Ignore.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;

using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Asset/GetProjectSubSystemType", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Asset Hierarchy")]
    public class GetProjectSubSystemType : QuerySingleton<ProjectSubSystemTypeModel>, IQuery<QuerySingleton<ProjectSubSystemTypeModel>>, IUserBoundMessage
    {
        [Ignore]
        public string CustomerId { get; set; }
        public string BuildingId { get; set; }
        public string SubSystemTypeId { get; set; }
        public string ProjectId { get; set; }
        public UserContext Context { get; set; }
    }
}
