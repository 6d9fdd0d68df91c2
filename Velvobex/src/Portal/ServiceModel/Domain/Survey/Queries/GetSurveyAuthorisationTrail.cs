/*
 * Returns the authorisation trail for one item as a list of SurveyAuthorisationTrailModel, bound
 * to the calling user through UserBoundPortalQuery.
 */
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
	[Authorize]
	[Route("/SurveyAuthorisation", "GET")]    
	[RequiresAnyRole("GodMode", "KingMode", "Administrator", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
	public class GetSurveyAuthorisationTrail : UserBoundPortalQuery<QueryList<SurveyAuthorisationTrailModel>>
	{
        public string ItemId { get; set; }
        /// <summary>
        /// Stays false unless the caller sends true. The route has no placeholders, so both
        /// properties bind from the query string.
        /// </summary>
        public bool IncludeAnswerComments { get; set; } = false;
    }
}
