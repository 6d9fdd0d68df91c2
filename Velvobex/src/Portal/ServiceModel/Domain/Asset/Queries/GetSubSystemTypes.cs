/*
 * Defines the GET /Asset/GetSubSystemTypes request, a QueryData list of SubSystemTypeModel whose
 * inputs are HierarchyId, SystemId and SubSystemId. It implements IUserBoundMessage directly, so
 * it declares its own Context beside a CustomerId marked Ignore, and it allows two roles.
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
    [Route("/Asset/GetSubSystemTypes", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Asset Hierarchy")]
    public class GetSubSystemTypes : QueryData<SubSystemTypeModel>, IQuery<QueryList<SubSystemTypeModel>>, IUserBoundMessage
    {
        [Ignore]
        public string CustomerId { get; set; }
        public string HierarchyId { get; set; }
        public string SystemId { get; set; }
        public string SubSystemId { get; set; }
        public UserContext Context { get; set; }
    }
}
