/*
 * Returns one attached picture's bytes by its string id. [Authenticate] requires a signed-in
 * session, but no role list restricts it further.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
    [Authenticate]
    [Route("/GetSurveyAttachedImage/{SurveyAnswerPictureId}", "GET")]
    public class GetSurveyAttachedImage : ScalarResponse<byte[]>, IQuery<ScalarResponse<byte[]>>
    {
        public string SurveyAnswerPictureId { get; set; }
    }
}
