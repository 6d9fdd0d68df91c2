/*
 * GET request listing buildings by schedule. Only callers with one of two roles may use it, and it
 * inherits user binding from its base query type.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetBuildingsBySchedule/", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "GodMode", "Scheduling" })]
public class GetBuildingsBySchedule : UserBoundPortalQuery<QueryList<BuildingModel>>
{
	// Schedule whose buildings are listed.
	public string ScheduleId { get; set; }

	// Selects assigned or unassigned buildings for the schedule. It defaults to false when
	// omitted.
	public bool Assigned { get; set; }
}
