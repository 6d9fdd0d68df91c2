using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Queries;

/// <summary>
/// A GodMode-only GET request whose route template names TableId and CustomerId. It inherits
/// QuerySingleton of CustomerTableModel and also declares that type as its result, so the request
/// type and the response type are the same wrapper.
/// </summary>
[Authenticate]
[Route("/Table/GetCustomerTableByCustomerAndTable/{TableId, CustomerId}", "GET")]
[RequiresAnyRole("GodMode")]
public class GetCustomerTableByCustomerAndTable :  QuerySingleton<CustomerTableModel>, IQuery<QuerySingleton<CustomerTableModel>>
{
    public string? CustomerId { get; set; }
    public string? TableId { get; set; }
}
