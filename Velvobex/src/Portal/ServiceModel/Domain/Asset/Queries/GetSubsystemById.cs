/*
 * Defines the GET /GetSubSystemById request, which fetches one SubSystemModel by its string Id. It
 * is user-bound through UserBoundPortalQuery, tagged IAutoFormGetRequest, and open to two roles.
 */
using ServiceStack;
using Velvobex.Portal.ServiceModel.Types;

using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Interfaces;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/GetSubSystemById", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("Asset Hierarchy", "GodMode")]
    public class GetSubSystemById : UserBoundPortalQuery<QuerySingleton<SubSystemModel>>, IAutoFormGetRequest
    {
        public string Id { get; set; }
    }
}
