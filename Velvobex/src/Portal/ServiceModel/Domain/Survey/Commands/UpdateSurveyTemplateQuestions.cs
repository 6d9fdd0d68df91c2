/*
 * Defines the authenticated POST request /Survey/UpdateSurveyTemplateQuestions/{Id}, which carries
 * a list of changed questions and is open to the same four roles as the other survey edits. The
 * {Id} path segment binds to an Id property inherited through UserBoundPortalCommand, since this
 * class declares none.
 */
using ServiceStack;
using Velvobex.Portal.ServiceModel.Objects;
using System.Collections.Generic;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
	//ServiceStack Endpoint Definitions
	[ServiceStack.Velvobex.Authenticate]
    [Route("/Survey/UpdateSurveyTemplateQuestions/{Id}", "POST")]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.PartnerAdminRoleName, "Administrator", "Survey Designer")]
	public class UpdateSurveyTemplateQuestions : Types.UserBoundPortalCommand
    {
        public List<SurveyQuestionModel> Changes { get; set; }
    }
}
