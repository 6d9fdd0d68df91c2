/*
 * A GET request at /Customer/GetCustomers that returns a List of CustomerModel. It is bound to the
 * calling user through UserBoundPortalQuery and is open only to an authenticated caller holding
 * GodMode or KingMode.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Types;
using System.Collections.Generic;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

[Authenticate]
[Route("/Customer/GetCustomers", "GET")]
[RequiresAnyRole("GodMode", "KingMode")]
public class GetCustomers : UserBoundPortalQuery<List<CustomerModel>>
{
    [ServiceStack.DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}
