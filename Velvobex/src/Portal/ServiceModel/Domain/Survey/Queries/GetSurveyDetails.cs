/*
 * Fetches one SurveyModel for a survey header as a user-bound message whose Context carries the
 * caller. The header id, parent answer and editing flag all bind from the query string.
 */
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Security.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
    [Authorize]
    [Route("/Survey/GetDetails", "GET")]
    [RequiresAnyRole("KingMode", "GodMode", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
	[QueryData(DefaultTerm = QueryTerm.Or)]
	public class GetSurveyDetails : IQuery<QuerySingleton<SurveyModel>>, IUserBoundMessage
	{
		public Guid SurveyHeaderId { get; set; }

		/// <summary>
		/// Nullable, so an absent value stays null rather than becoming Guid.Empty.
		/// </summary>
		public Guid? ParentAnswerId { get; set; }
		public bool Editing { get; set; }

		public UserContext Context { get; set; }
	}
}
