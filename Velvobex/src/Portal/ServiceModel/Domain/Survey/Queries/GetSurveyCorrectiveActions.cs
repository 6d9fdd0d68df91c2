/*
 * Lists SurveyCorrectiveActionModel entries for the survey answer named in the path. It is a
 * user-bound query that needs only an authenticated session and no specific role.
 */
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
	[Authenticate]
	[Route("/GetSurveyCorrectiveActions/{SurveyAnswerId}", "GET")]
	public class GetSurveyCorrectiveActions : UserBoundPortalQuery<QueryList<SurveyCorrectiveActionModel>>
	{
		public string SurveyAnswerId { get; set; }
	}
}
