/*
 * GET request for the buildings that belong to a set of areas, returned as a list and bound to the
 * calling user through its base class.
 */
using System.Collections.Generic;

using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetBuildingsByAreas", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "GodMode", "KingMode", "Administrator", "Location Editor" })]
public class GetBuildingsByAreas : UserBoundPortalQuery<QueryList<BuildingModel>>
{
	// Areas to gather buildings for. It is null when the caller sends none.
	public List<string> AreaIds { get; set; }
}
