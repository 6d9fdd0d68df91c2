/*
 * Request message that fetches one stored raw dataset by its Id and answers with a single-item
 * wrapper.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Queries;

/// <summary>
/// Only GodMode may call this, a narrower role set than most portal queries.
/// </summary>
[Authenticate]
[Route("/Database/GetRawDatasetById", "GET")]
[RequiresAnyRole("GodMode")]
public class GetRawDatasetById : UserBoundPortalQuery<QuerySingleton<RawDatasetModel>>
{
    /// <summary>
    /// The dataset's id, taken from the query string.
    /// </summary>
    public string Id { get; set; }
}
