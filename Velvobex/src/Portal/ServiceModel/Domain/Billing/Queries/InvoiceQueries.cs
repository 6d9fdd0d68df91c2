using Velvobex.Portal.ServiceModel.Domain.Billing.Models;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Billing.Queries
{
    /// <summary>The customer's invoices.</summary>
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Billing")]
    [Route("/Billing/GetInvoices", "GET")]
    public class GetInvoicesRequest : UserBoundPortalQuery<IList<Invoice>>
    { }

    /// <summary>The id (a Guid as text) of the report that renders an invoice.</summary>
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "Billing")]
    [Route("/Billing/GetInvoiceReportId", "GET")]
    public class GetInvoiceReportIdRequest : UserBoundPortalQuery<string>
    { }
}
