/*
 * GET request listing buildings through AutoQuery Data with OR as the default term. It is open to
 * seven roles and bound to the calling user's context. Besides the generic query fields, it
 * carries an area, an all-buildings switch and a status filter.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetBuildings", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "GodMode", "Administrator", "Data Administrator", "Location Editor", "Self Service Work Orders", "KingMode", "Device Manager" })]
[QueryData(DefaultTerm = QueryTerm.Or)]
public class GetBuildings : QueryData<BuildingsModel>, IQuery<QueryList<BuildingsModel>>, IMessage, IUserBoundMessage
{
	// Tagged Ignore, so ServiceStack leaves it out of the normal property mapping.
	[Ignore]
	public string CustomerId { get; set; }

	// Area to narrow the list to. It stays null when omitted.
	public string AreaId { get; set; }

	// Switch sent with the query. It is false when the caller does not supply it.
	public bool AllBuildings { get; set; }

	// Text used to filter buildings by status. It is null when absent.
	public string BuildingStatusFilter { get; set; }

	// Calling user's context, required by the user-bound interface.
	public UserContext Context { get; set; }
}
