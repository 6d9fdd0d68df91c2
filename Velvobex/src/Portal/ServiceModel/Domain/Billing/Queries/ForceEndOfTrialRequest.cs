/*
 * Empty POST command at /Billing/ForceEndOfTrial; all input comes from its UserBoundPortalCommand
 * base, and GodMode or Billing are named.
 */
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Billing.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Billing")]
    [Route("/Billing/ForceEndOfTrial", "POST")]
    public class ForceEndOfTrialRequest : UserBoundPortalCommand
    { }
}
