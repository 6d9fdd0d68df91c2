/*
 * Lists custom icons for GodMode or Administrator users through ServiceStack's AutoQuery Data base
 * QueryData. Because DefaultTerm is And, every filter supplied in one request must match, rather
 * than any one of them. Results come back as a QueryList of CustomIconModel.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Icon.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Domain.Icon.Queries
{
    [Authenticate]
    [RequiresAnyRole("GodMode", "Administrator")]
    [QueryData(DefaultTerm = QueryTerm.And)]
    [Route("/Icon/GetIcons", "GET")]
    public class GetCustomIcons : QueryData<CustomIconModel>, IQuery<QueryList<CustomIconModel>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }
    }

}
