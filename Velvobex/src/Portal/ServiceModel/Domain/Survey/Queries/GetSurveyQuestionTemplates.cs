/*
 * Returns the question templates for one survey template as a SurveyQuestionModelCollection. The
 * query is user-bound and limited to the listed roles.
 */
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
    [Route("/SurveyQuestions/Templates", "GET")]
    [Authorize]
    [RequiresAnyRole("KingMode", "GodMode", "Survey Designer")]
    public class GetSurveyQuestionTemplates : UserBoundPortalQuery<SurveyQuestionModelCollection>
    {
        [Ignore]
        public string CustomerId { get; set; }
        public string SurveyTemplateId { get; set; }
        /// <summary>
        /// A plain bool with no initialiser, so BuiltIn is false unless the caller sends it.
        /// </summary>
        public bool BuiltIn { get; set; }
    }
}
