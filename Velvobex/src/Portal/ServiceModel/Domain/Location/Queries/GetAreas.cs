/*
 * GET request that lists areas through ServiceStack AutoQuery Data. Filter conditions are joined
 * with OR unless a model field sets its own term. The caller must be signed in, hold one of four
 * roles, and the request carries the caller's context.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetAreas", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "GodMode", "Administrator", "Data Administrator", "Location Editor" })]
[QueryData(DefaultTerm = QueryTerm.Or)]
public class GetAreas : QueryData<AreasModel>, IQuery<QueryList<AreasModel>>, IMessage, IUserBoundMessage
{
	// Caller context that travels with the message because it implements the user-bound interface.
	public UserContext Context { get; set; }
}
