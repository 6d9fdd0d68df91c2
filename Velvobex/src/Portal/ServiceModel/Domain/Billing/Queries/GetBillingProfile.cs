/*
 * Two request types share the /Billing/GetBillingProfile path and are split by verb. POST answers
 * with BillingDetails through IBillingRequest and authenticates with "deviceIdentifier". GET
 * answers with BillingDetailsExtended to Billing or GodMode users.
 */
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Domain.Billing.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Billing.Queries
{
    [Route("/Billing/GetBillingProfile", "POST")]
    [ServiceStack.Velvobex.Authenticate("deviceIdentifier")]
    public class GetBillingDetailsRequest : IBillingRequest<BillingDetails>
    { }

    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("Billing", "GodMode")]
    [Route("/Billing/GetBillingProfile", "GET")]
    public class GetBillingDetailsRequestWeb : UserBoundPortalQuery<BillingDetailsExtended>
    { }
}
