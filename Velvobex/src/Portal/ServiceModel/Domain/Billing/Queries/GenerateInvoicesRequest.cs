/*
 * POST query at /Billing/GenerateInvoices that, unlike its sibling commands, declares a reply: a
 * ScalarResponse wrapping one int. Only GodMode is named.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;


namespace Velvobex.Portal.ServiceModel.Domain.Billing.Queries
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode")]
    [Route("/Billing/GenerateInvoices", "POST")]
    public class GenerateInvoicesRequest : UserBoundPortalQuery<ScalarResponse<int>>
    { }
}
