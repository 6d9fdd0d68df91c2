/*
 * Lists HomeItemsModel rows through ServiceStack AutoQuery Data. The route carries no parameters,
 * so any filters arrive as query-string fields.
 */
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
	[Authorize]
	[Route("/HomeItems", "GET")]
	[QueryData(DefaultTerm = QueryTerm.Or)]
	[RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
	public class GetHomeItems : QueryData<HomeItemsModel>, IQuery<QueryList<HomeItemsModel>>, IUserBoundMessage
	{
		public UserContext Context { get; set; }
	}
}
