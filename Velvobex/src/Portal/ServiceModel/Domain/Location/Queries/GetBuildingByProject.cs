/*
 * GET request for a single building attached to a project. It needs a signed-in caller holding any
 * of four roles.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetBuildingByProject/{ProjectId}", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "GodMode", "Location Editor", "KingMode", "Administrator" })]
public class GetBuildingByProject : QuerySingleton<BuildingModel>, IQuery<QuerySingleton<BuildingModel>>, IMessage
{
	// Filled from the {ProjectId} path segment of the route, for example "15" from
	// /Location/GetBuildingByProject/15.
	public string ProjectId { get; set; }
}
