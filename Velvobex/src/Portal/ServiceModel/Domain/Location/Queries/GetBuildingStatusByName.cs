/*
 * Request for one building-status lookup entry found by name. The route lists no verb, so
 * ServiceStack accepts it on any HTTP method. The answer is a single LookUpModel.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetBuildingStatusByName")]
[Authenticate]
[RequiresAnyRole(new string[] { "GodMode", "Location Editor", "Administrator", "Data Administrator" })]
public class GetBuildingStatusByName : IQuery<QuerySingleton<LookUpModel>>, IMessage
{
	// Status name to match.
	public string BuildingStatusName { get; set; }

	// Customer scope sent alongside the name.
	public string CustomerId { get; set; }
}
