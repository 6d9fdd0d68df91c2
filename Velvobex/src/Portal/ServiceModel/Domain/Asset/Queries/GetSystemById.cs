/*
 * Defines the GET /GetSystemById request, which fetches one SystemModel by its string Id. It is
 * user-bound through UserBoundPortalQuery, tagged IAutoFormGetRequest, and open to two roles.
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
    [Route("/GetSystemById", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("Asset Hierarchy", "GodMode")]
    public class GetSystemById : UserBoundPortalQuery<QuerySingleton<SystemModel>>, IAutoFormGetRequest
    {
        public string Id { get; set; }
    }
}
