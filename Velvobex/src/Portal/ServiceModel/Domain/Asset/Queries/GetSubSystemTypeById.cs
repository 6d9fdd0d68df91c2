/*
 * Defines the GET /GetSubSystemTypeById request, which fetches one SubSystemTypeModelLight by Id.
 * It is user-bound through UserBoundPortalQuery and repeats the IQuery result type explicitly.
 * Like GetSubSystemById and GetSystemById, it is also tagged IAutoFormGetRequest.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Interfaces;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/GetSubSystemTypeById", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("Asset Hierarchy", "GodMode")]
    public class GetSubSystemTypeById : UserBoundPortalQuery<QuerySingleton<SubSystemTypeModelLight>>, IQuery<QuerySingleton<SubSystemTypeModelLight>>, IAutoFormGetRequest
    {
        public string Id { get; set; }
    }
}
