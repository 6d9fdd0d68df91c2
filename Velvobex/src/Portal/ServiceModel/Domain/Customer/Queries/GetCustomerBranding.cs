/*
 * A GET request at /Customer/GetBranding that returns the CustomerBrandingModel. It is restricted
 * to callers holding GodMode, Administrator or KingMode, and any one of these roles passes the
 * check.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

[Route("/Customer/GetBranding", "GET")]
[RequiresAnyRole("GodMode", "Administrator", "KingMode")]
public class GetCustomerBranding : IQuery<CustomerBrandingModel>
{
    [ServiceStack.DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}
