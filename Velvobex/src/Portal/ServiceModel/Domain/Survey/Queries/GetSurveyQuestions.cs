/*
 * Lists SurveyQuestionModel entries for the survey template whose Guid is in the path. The query
 * is user-bound and open to any of the listed roles.
 */
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;
using System;
using Velvobex.Portal.ServiceModel.Types;
using FluentValidation;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
	[Authorize]
	[Route("/SurveyQuestions/{SurveyTemplateId}", "GET")]
	[RequiresAnyRole("KingMode", "GodMode", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
	public class GetSurveyQuestions : UserBoundPortalQuery<QueryList<SurveyQuestionModel>>
	{
		public Guid SurveyTemplateId { get; set; }
	}
}
