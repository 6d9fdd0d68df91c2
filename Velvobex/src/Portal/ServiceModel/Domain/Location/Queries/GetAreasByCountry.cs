/*
 * POST request for the areas belonging to one country, answered as a list. It needs a signed-in
 * caller with any of four roles and carries that caller's context.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Country/GetAreasByCountry", "POST")]
[Authenticate]
[RequiresAnyRole(new string[] { "Administrator", "Data Administrator", "GodMode", "KingMode" })]
public class GetAreasByCountry : QueryList<AreaModel>, IQuery<QueryList<AreaModel>>, IMessage, IUserBoundMessage
{
	// Country whose areas are wanted. The route is POST with no path segment, so this is read from
	// the request body.
	public string CountryId { get; set; }

	// Context of the calling user, required by the user-bound interface.
	public UserContext Context { get; set; }
}
