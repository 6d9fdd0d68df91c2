/*
 * Defines the authenticated POST request /Survey/UpdateSurveyAnswer, which carries one answer with
 * its question and is open to the Velvobex admin, partner admin, Administrator and Survey Designer
 * roles, the last two given as literals.
 */
using ServiceStack;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.PartnerAdminRoleName, "Administrator", "Survey Designer")]
    [Route("/Survey/UpdateSurveyAnswer", "POST")]
    public class UpdateSurveyAnswer : Types.UserBoundPortalCommand
    {
        public SurveyAnswerModel Answer { get; set; }
        public SurveyQuestionModel Question { get; set; }
    }
   
}
