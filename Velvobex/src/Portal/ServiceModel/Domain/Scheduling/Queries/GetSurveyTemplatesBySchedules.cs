using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using Newtonsoft.Json;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Scheduling.Queries
{

    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Scheduling/GetSurveyTemplatesBySchedule")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.SchedulingRoleName)]
    public class GetSurveyTemplatesBySchedules : UserBoundPortalQuery<QueryList<SurveyTemplateModel>>
    {
    }
}
