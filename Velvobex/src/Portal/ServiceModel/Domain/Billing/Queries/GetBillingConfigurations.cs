/*
 * GET AutoQuery request at /Billing/BillingConfiguration/ answering with a QueryList of
 * BillingConfigurationModel rows. It implements IUserBoundMessage directly and so declares its own
 * Context and filter properties.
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
    [Route("/Billing/BillingConfiguration/", "GET")]
    [QueryData(QueryTerm.Or)]
    public class GetBillingConfigurations : QueryData<BillingConfigurationModel>, IQuery<QueryList<BillingConfigurationModel>>, IMessage, IUserBoundMessage
    {
        public UserContext Context { get; set; }

        public string StatusFilter { get; set; }
    }
}
