/*
 * Defines the GET /Asset/GetSubSystems request, a QueryData list of SubSystemModel that takes
 * HierarchyId and SystemId, one key fewer than GetSubSystemTypes. It carries its own Context for
 * IUserBoundMessage and a CustomerId marked Ignore.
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
    [Route("/Asset/GetSubSystems", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Asset Hierarchy")]
    public class GetSubSystems : QueryData<SubSystemModel>, IQuery<QueryList<SubSystemModel>>, IUserBoundMessage
    {
        [Ignore]
        public string CustomerId { get; set; }
        public string HierarchyId { get; set; }
        public string SystemId { get; set; }
        public UserContext Context { get; set; }
    }
}
