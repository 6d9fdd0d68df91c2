/*
 * Field-less POST message bound to /Billing/CancelInvoice; unlike the account cancel, its role
 * attribute names only GodMode, not Billing.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Billing.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode")]
    [Route("/Billing/CancelInvoice", "POST")]
    public class CancelInvoiceRequest : UserBoundPortalCommand
    { }
}
