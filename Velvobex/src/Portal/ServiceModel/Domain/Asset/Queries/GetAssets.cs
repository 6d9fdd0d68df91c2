/*
 * Defines the GET /GetAssets request, a QueryData list over AssetModel that declares no filter
 * fields. It implements IUserBoundMessage with its own Context and is open to users holding the
 * GodMode or Scheduling role.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/GetAssets", "GET")]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Scheduling")]
    public class GetAssets : QueryData<AssetModel>, IQuery<QueryList<AssetModel>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }
    }
}
