/*
 * Fetches one SurveyHeaderModel by string id. All inputs bind from the query string, since the
 * route has no placeholders.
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
	[Route("/Survey/GetSurveyHeader", "GET")]
	[RequiresAnyRole("KingMode", "GodMode", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
	[QueryData(DefaultTerm = QueryTerm.Or)]
	public class GetSurveyHeader : IQuery<QuerySingleton<SurveyHeaderModel>>, IUserBoundMessage
	{
		public string Id { get; set; }

		/// <summary>
		/// I for Insights...
		/// </summary>
		public string Product { get; set; } = "I";

		/// <summary>
		/// [Ignore] tells ServiceStack's data layer not to treat this property as a mapped field.
		/// </summary>
		[Ignore]
		public string CustomerId { get; set; }

        public string AreaId { get; set; }

        public UserContext Context { get; set; }
	}
}
