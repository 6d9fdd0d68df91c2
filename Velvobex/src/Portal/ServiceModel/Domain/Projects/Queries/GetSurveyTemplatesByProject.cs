/*
 * GET query listing survey templates for a project. It carries two boolean switches and the
 * caller's context, and needs authentication and one of four roles.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Projects.Queries
{
    [Route("/Project/GetSurveyTemplatesByProject", "GET")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    [Authenticate]
    public class GetSurveyTemplatesByProject : QueryList<SurveyTemplateModel>, IQuery<QueryList<SurveyTemplateModel>>, IMessage, IUserBoundMessage
    {
        /// <summary>
        /// Scoped and Assigned both default to false when the request omits them.
        /// </summary>
        public bool Scoped { get; set; }
        public bool Assigned { get; set; }
        public string ProjectId { get; set; }
        /// <summary>
        /// Caller context required by IUserBoundMessage.
        /// </summary>
        public UserContext Context { get; set; }

        /// <summary>
        /// [Ignore] keeps it out of data mapping.
        /// </summary>
        [Ignore]
        public string CustomerId { get; set; }
     }
}
