/*
 * A GET request for one survey template, answered as a QuerySingleton holding its
 * SurveyTemplateModel; only signed-in callers with a listed role may send it.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
    /// <summary>One survey template by its id.</summary>
    [Route("/Survey/GetSurveyTemplate", "GET")]
    [Authenticate]
    [RequiresAnyRole("KingMode", "GodMode", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
    public class GetSurveyTemplate : IQuery<QuerySingleton<SurveyTemplateModel>>
    {
        /// <summary>
        /// The route has no placeholder, so JsonHttpClient sends this id in the query string, or
        /// omits it when null.
        /// </summary>
        public string SurveyTemplateId { get; set; }
    }
}
