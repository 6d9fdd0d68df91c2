/*
 * Plural counterpart of the single-invoice charge, at /Billing/ChargeInvoices, with a narrower
 * role attribute that lists GodMode alone.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Billing.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode")]
    [Route("/Billing/ChargeInvoices", "POST")]
    public class ChargeInvoicesRequest : UserBoundPortalCommand
    { }
}
