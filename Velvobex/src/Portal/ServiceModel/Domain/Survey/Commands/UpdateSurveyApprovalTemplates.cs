/*
 * Defines the authenticated POST request /Survey/UpdateSurveyApprovalTemplates, which carries a
 * single SurveyApprovalTemplatesModel and is open to the Velvobex admin, partner admin,
 * Administrator and Survey Designer roles.
 */
using ServiceStack;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.PartnerAdminRoleName, "Administrator", "Survey Designer")]
    [Route("/Survey/UpdateSurveyApprovalTemplates", "POST")]
	public class UpdateSurveyApprovalTemplates : Types.UserBoundPortalCommand
	{
        public SurveyApprovalTemplatesModel Model { get; set; }
    }
}
