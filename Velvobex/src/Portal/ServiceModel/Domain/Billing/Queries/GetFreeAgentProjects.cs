/*
 * GET AutoQuery request at /Billing/GetFreeAgentProjects/ listing FreeAgentProjectModel rows, with
 * filters joined by OR.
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
    [Route("/Billing/GetFreeAgentProjects/", "GET")]
    [QueryData(QueryTerm.Or)]
    public class GetFreeAgentProjects : QueryData<FreeAgentProjectModel>, IQuery<QueryList<FreeAgentProjectModel>>, IMessage, IUserBoundMessage
    {
        /// <summary>
        /// Declared here to meet IUserBoundMessage, because this type does not extend a user-bound
        /// base class.
        /// </summary>
        public UserContext Context { get; set; }

        public string StatusFilter { get; set; }
    }
}
