/*
 * GET request for one building by id. Five roles may call it, a wider set than most sibling
 * building lookups.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetBuildingById/{BuildingId}", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "Administrator", "Data Administrator", "GodMode", "Location Editor", "Self Service Work Orders" })]
public class GetBuildingById : QuerySingleton<BuildingModel>, IQuery<QuerySingleton<BuildingModel>>, IMessage
{
	// Taken from the {BuildingId} route segment, so /Location/GetBuildingById/7 yields "7".
	public string BuildingId { get; set; }
}
