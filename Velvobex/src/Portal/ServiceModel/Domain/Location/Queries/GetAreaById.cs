/*
 * Request message for fetching one area by its id over GET. ServiceStack routes it, and only
 * signed-in callers holding at least one of the four listed roles may send it.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetAreaById/", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "Administrator", "Data Administrator", "GodMode", "Location Editor" })]
public class GetAreaById : QuerySingleton<AreaModel>, IQuery<QuerySingleton<AreaModel>>, IMessage
{
	// Id of the area to fetch. It is not a route segment, so ServiceStack binds it from the query
	// string.
	public string AreaId { get; set; }
}
