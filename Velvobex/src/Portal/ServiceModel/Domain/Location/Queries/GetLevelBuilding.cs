/*
 * GET request for level-building records by id. Four roles may call it, and it sends a customer id
 * that is excluded from property mapping.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetLevelBuilding", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "Administrator", "Data Administrator", "GodMode", "Location Editor" })]
public class GetLevelBuilding : QueryList<LevelBuildingModel>, IQuery<QuerySingleton<LevelBuildingModel>>, IMessage
{
	// Id of the level-building record to return.
	public string LevelBuildingId { get; set; }

	// Marked Ignore, so it does not take part in ServiceStack's property mapping.
	[Ignore]
	public string CustomerId { get; set; }
}
