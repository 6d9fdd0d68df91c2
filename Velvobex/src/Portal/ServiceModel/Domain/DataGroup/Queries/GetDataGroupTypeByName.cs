/*
 * An authenticated GET request that returns one DataGroupTypeModel in a QuerySingleton, matched by
 * Name. Its CustomerId is a plain property with no Ignore annotation.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

[Authenticate]
[Route("/DataGroup/GetDataGroupTypeByName", "GET")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator")]
public class GetDataGroupTypeByName : IQuery<QuerySingleton<DataGroupTypeModel>>
{
    public string? Name { get; set; }
    public string? CustomerId { get; set; }
}
