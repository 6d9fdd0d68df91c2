/*
 * Asks for a single SurveyApprovalTemplatesModel. Unlike most queries here, the class only
 * implements IQuery and inherits no response type. Its route has no placeholders, so ForApproval
 * binds from the query string.
 */
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
	[Authorize]
	[Route("/Survey/GetSurveyApprovalTemplates", "GET")]
	[RequiresAnyRole("KingMode", "GodMode", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]    
	public class GetSurveyApprovalTemplates : IQuery<QuerySingleton<SurveyApprovalTemplatesModel>>
	{
		[Ignore]
		public string CustomerId { get; set; }
        public bool ForApproval { get; set; }
	}	
}
