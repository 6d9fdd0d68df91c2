/*
 * Lists SurveyHeadersModel rows through AutoQuery Data, optionally narrowed by Product and AreaId.
 * Because QueryTerm.Or is the default term, several filters are joined with OR.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
	[Authenticate]
	[Route("/Survey/GetSurveys", "GET")]
	[QueryData(DefaultTerm = QueryTerm.Or)]
	[RequiresAnyRole("KingMode", "GodMode", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
	public class GetSurveyHeaders : QueryData<SurveyHeadersModel>, IQuery<QueryList<SurveyHeadersModel>>, IUserBoundMessage
	{
		[Ignore]
		public string CustomerId { get; set; }
		/// <summary>
		/// Unlike the single-header query, this has no default, so an omitted Product stays null.
		/// </summary>
		public string Product { get; set; }
		public string AreaId { get; set; }

		public UserContext Context { get; set; }
	}
}
