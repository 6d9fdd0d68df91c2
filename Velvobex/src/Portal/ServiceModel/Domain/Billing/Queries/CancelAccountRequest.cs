/*
 * Empty POST message bound to /Billing/CancelAccount, guarded by Authenticate and by
 * RequiresAnyRole naming GodMode or Billing.
 */
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Billing.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Billing")]
    [Route("/Billing/CancelAccount", "POST")]
    public class CancelAccountRequest : UserBoundPortalCommand
    { }
}
