/*
 * Returns the raw bytes of an image for one survey answer. The answer id is a string taken from
 * the path, and ScalarResponse<byte[]> is the response shape.
 */
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
	[Authorize]
    [Route("/SurveyImage/{SurveyAnswerId}", "GET")]
    [RequiresAnyRole("KingMode", "GodMode", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
    public class GetSurveyAnswerImage : ScalarResponse<byte[]>, IQuery<ScalarResponse<byte[]>>
    {        
        public string SurveyAnswerId { get; set; }
    }
}
