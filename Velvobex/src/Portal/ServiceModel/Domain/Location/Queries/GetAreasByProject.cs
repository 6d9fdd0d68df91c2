/*
 * GET request for a single area tied to a project. Only callers holding one of two roles may use
 * it.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetAreaByProject/{ProjectId}", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "GodMode", "Location Editor" })]
public class GetAreasByProject : QuerySingleton<AreaModel>, IQuery<QuerySingleton<AreaModel>>, IMessage
{
	// Bound from the {ProjectId} route segment, so a request to /Location/GetAreaByProject/42 sets
	// this to "42".
	public string ProjectId { get; set; }
}
