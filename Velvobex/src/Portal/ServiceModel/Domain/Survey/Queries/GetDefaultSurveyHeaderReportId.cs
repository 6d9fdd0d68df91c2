/*
 * Request for one Guid tied to a survey header. A GET on /DefaultSurveyHeaderReport/{id} from an
 * authenticated user holding at least one listed role binds that path segment into SurveyHeaderId.
 */
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
    [Authenticate]
    [Route("/DefaultSurveyHeaderReport/{SurveyHeaderId}", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
    public class GetDefaultSurveyHeaderReportId : UserBoundPortalQuery<QuerySingleton<Guid>>
    {
        public Guid SurveyHeaderId { get; set; }
    }
}
