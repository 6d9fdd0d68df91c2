/*
 * A GET request at /Customer/GetCustomerImpersonation for authenticated GodMode or KingMode
 * callers. It returns a single string inside a ScalarResponse.
 */
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

[Authenticate]
[Route("/Customer/GetCustomerImpersonation", "GET")]
[RequiresAnyRole("GodMode", "KingMode")]
public class ImpersonateCustomer : IQuery<ScalarResponse<string>>
{
    /// <summary>
    /// Sent by the caller and kept apart from CustomerId, which has the Ignore annotation, so the
    /// selected customer and the request's own customer are two distinct values.
    /// </summary>
    public string SelectedCustomerId { get; set; }
    [ServiceStack.DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}
