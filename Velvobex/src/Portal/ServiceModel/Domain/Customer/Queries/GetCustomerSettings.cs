/*
 * A GET request for an authenticated Administrator, GodMode or KingMode caller. Because it derives
 * from QueryData over CustomerSettingModel, the request itself supplies AutoQuery Data filters and
 * paging, and the results come back as a QueryList of settings.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Queries;

[Authenticate]
[Route("/Customer/GetCustomerSettings", "GET")]
[RequiresAnyRole("Administrator", "GodMode", "KingMode")]
public class GetCustomerSettings : QueryData<CustomerSettingModel>, IQuery<QueryList<CustomerSettingModel>>
{
    [ServiceStack.DataAnnotations.Ignore]
    public string CustomerId { get; set; }
}
