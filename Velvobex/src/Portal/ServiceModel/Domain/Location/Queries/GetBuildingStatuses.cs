/*
 * GET request listing building-status lookups with AutoQuery Data over LookUpModel. Conditions
 * default to OR, but LookUpModel's Ensure-marked fields, such as PrimaryFilter, are always applied
 * as AND.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Queries;

[Route("/Location/GetBuildingStatuses", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "GodMode", "Administrator", "Data Administrator", "Location Editor" })]
[QueryData(DefaultTerm = QueryTerm.Or)]
public class GetBuildingStatuses : QueryData<LookUpModel>, IQuery<QueryList<LookUpModel>>, IMessage
{
	// Customer id marked with ServiceStack's Ignore attribute, which takes it out of the property
	// mapping that the other fields get.
	[Ignore]
	public string CustomerId { get; set; }
}
