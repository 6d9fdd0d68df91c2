/*
 * A GET request that returns the SecurityConfiguration. It requires authentication and any one of
 * five roles, which are GodMode, KingMode, Administrator, User Manager and Role Manager.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Security.Models;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

[Authenticate]
[Route("/Customer/GetSecurityConfiguration", "GET")]
[RequiresAnyRole("GodMode", "KingMode", "Administrator", "User Manager", "Role Manager")]
public class GetSecurityConfiguration : IQuery<SecurityConfiguration>
{
    [ServiceStack.DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}
