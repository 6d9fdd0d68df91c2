/*
 * An authenticated GET request that returns one DataGroupTypeModel in a QuerySingleton, matched by
 * DataGroupTypeId. It is open to the same four roles as the other data group commands.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

[Authenticate]
[Route("/DataGroup/GetDataGroupTypeById", "GET")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator")]
public class GetDataGroupTypeById : IQuery<QuerySingleton<DataGroupTypeModel>>
{
    public string? DataGroupTypeId { get; set; }
    public string? CustomerId { get; set; }
}
