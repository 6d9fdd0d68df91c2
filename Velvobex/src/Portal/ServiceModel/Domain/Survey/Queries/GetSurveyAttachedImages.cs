/*
 * Lists SurveyAnswerPictureModel entries for one survey answer, identified by the string path
 * segment. Any authenticated session may call it, as no role attribute is applied.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
    [Authenticate]
    [Route("/GetSurveyAttachedImages/{SurveyAnswerId}", "GET")]
    public class GetSurveyAttachedImages : QueryList<SurveyAnswerPictureModel>, IQuery<QueryList<SurveyAnswerPictureModel>>
    {
        public string SurveyAnswerId { get; set; }
    }
}
