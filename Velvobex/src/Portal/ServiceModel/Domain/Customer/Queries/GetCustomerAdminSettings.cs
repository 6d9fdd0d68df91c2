/*
 * A GET request at /Customer/GetCustomerAdminSettings that returns a CustomerAdminModel. It
 * requires an authenticated session holding Administrator, GodMode or KingMode, and any one of
 * these roles is enough.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

[Authenticate]
[Route("/Customer/GetCustomerAdminSettings", "GET")]
[RequiresAnyRole("Administrator", "GodMode", "KingMode")]
public class GetCustomerAdminSettings : IQuery<CustomerAdminModel>
{
    [ServiceStack.DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}
