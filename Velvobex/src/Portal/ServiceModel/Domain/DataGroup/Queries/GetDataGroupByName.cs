/*
 * An authenticated GET request that finds one data group by Name and returns it in a
 * QuerySingleton. Unlike the by-id lookup, a User Manager caller is also allowed.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

[Authenticate]
[Route("/DataGroup/GetDataGroupByName", "GET")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator", "User Manager")]
public class GetDataGroupByName : IQuery<QuerySingleton<DataGroupModel>>
{
    public string? Name { get; set; }

    public string? CustomerId { get; set; }
}
