/*
 * An authenticated GET request that returns one DataGroupModel in a QuerySingleton, looked up by
 * DataGroupId. Unlike the customer queries, its CustomerId carries no Ignore annotation.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

[Authenticate]
[Route("/DataGroup/GetDataGroupById", "GET")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator")]
public class GetDataGroupById : IQuery<QuerySingleton<DataGroupModel>>
{
    public string? DataGroupId { get; set; }

    public string? CustomerId { get; set; }
}
