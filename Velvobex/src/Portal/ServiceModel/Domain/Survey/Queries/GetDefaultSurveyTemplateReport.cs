/*
 * GET request for a single SurveyTemplateReportModel, keyed by the template Guid in the path.
 * Access is gated by ASP.NET Core's [Authorize] and the role list. Through QuerySingleton, the
 * class serves as both the request and its response shape.
 */
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
	[Authorize]
	[Route("/DefaultSurveyTemplateReport/{SurveyTemplateId}", "GET")]
	[RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
	public class GetDefaultSurveyTemplateReport : QuerySingleton<SurveyTemplateReportModel>, IQuery<QuerySingleton<SurveyTemplateReportModel>>
	{
		public Guid SurveyTemplateId { get; set; }
		public UserContext Context { get; set; }
	}
}
