using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.FrameworkModel.Services;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
    /// <summary>
    /// The survey templates grid, also the template list of the survey filters. StatusIn holds
    /// SurveyTemplateStatus values as numbers.
    /// </summary>
    [Authenticate]
    [Route("/SurveyTemplates", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
    public class GetSurveyTemplates : QueryData<SurveyTemplatesModel>, IQuery<QueryList<SurveyTemplatesModel>>, IUserBoundMessage
    {
        public int[] StatusIn { get; set; }

        public UserContext Context { get; set; }
    }

    /// <summary>
    /// Survey templates as id and name only; All and Deleted select which are listed (the home item
    /// dialog asks for all that are not deleted).
    /// </summary>
    [Authenticate]
    [Route("/SurveyTemplates/Light", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class GetSurveyTemplatesLight : UserBoundPortalQuery<QueryList<ReferenceObject>>
    {
        public bool All { get; set; }
        public bool Deleted { get; set; }
    }

    /// <summary>The reports that may be chosen as a survey template's default report.</summary>
    [Authenticate]
    [Route("/SurveyTemplateReports/{SurveyTemplateId}", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Survey Designer")]
    public class GetSurveyTemplateReports : UserBoundPortalQuery<QueryList<ResourceModel>>
    {
        public Guid SurveyTemplateId { get; set; }
    }

    /// <summary>The survey settings of the product code Product (e.g. "I") for the caller.</summary>
    [Authenticate]
    [Route("/Survey/GetSurveySettings", "GET")]
    [RequiresAnyRole("KingMode", "GodMode", "Insight Web Surveys", "Insight", "Insight Read Only Overview")]
    public class GetSurveySettings : UserBoundPortalQuery<QuerySingleton<SurveySettingsModel>>
    {
        public string Product { get; set; }
    }
}
