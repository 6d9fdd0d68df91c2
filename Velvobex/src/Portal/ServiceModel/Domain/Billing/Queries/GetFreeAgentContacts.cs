/*
 * GET AutoQuery request at /Billing/GetFreeAgentContacts/ listing FreeAgentContactModel rows with
 * OR-joined filters. It has the same shape as the billing configuration query, but it declares
 * only Context and has no StatusFilter.
 */
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Billing.Models;

using ServiceStack;

using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.Billing.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("Self Service Work Orders", "GodMode")]
    [Route("/Billing/GetFreeAgentContacts/", "GET")]
    [QueryData(QueryTerm.Or)]
    public class GetFreeAgentContacts : QueryData<FreeAgentContactModel>, IQuery<QueryList<FreeAgentContactModel>>, IMessage, IUserBoundMessage
    {
        public UserContext Context { get; set; }
    }
}
