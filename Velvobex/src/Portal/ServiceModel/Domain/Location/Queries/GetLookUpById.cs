/*
 * Authenticated GET request for one lookup by Id. The Id comes from the query string because the
 * route has no placeholder, and query conditions default to AND.
 */
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack.Velvobex;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries
{
    [Authenticate]
    [Route("/LookUp/GetLookupById", "GET")]
    [QueryData(DefaultTerm = QueryTerm.And)]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator", "Location Editor")]
    public class GetLookUpById : UserBoundPortalQuery<QuerySingleton<LookUpModel>>
    {
        public string Id { get; set; }
    }
}
