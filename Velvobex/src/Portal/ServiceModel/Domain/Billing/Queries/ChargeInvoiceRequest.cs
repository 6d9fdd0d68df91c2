/*
 * Field-less POST message for /Billing/ChargeInvoice, taking all its data from
 * UserBoundPortalCommand, with RequiresAnyRole naming GodMode or Billing.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Billing.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Billing")]
    [Route("/Billing/ChargeInvoice", "POST")]
    public class ChargeInvoiceRequest : UserBoundPortalCommand
    { }
}
