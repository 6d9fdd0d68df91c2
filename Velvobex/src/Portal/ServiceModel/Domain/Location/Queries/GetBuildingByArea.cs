/*
 * GET request for a single building linked to an area. It is limited to signed-in callers with one
 * of two roles.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetBuildingByArea", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "GodMode", "Location Editor" })]
public class GetBuildingByArea : QuerySingleton<BuildingModel>, IQuery<QuerySingleton<BuildingModel>>, IMessage
{
	// Area whose building is wanted. It is absent from the route path, so it arrives as a
	// query-string value.
	public string AreaId { get; set; }
}
