/*
 * Defines the authenticated POST request /Survey/Reject, which carries every field of
 * ApproveSurveyCommand plus UnrecoverableError. It is open to the Insight, Insight Web Surveys,
 * Velvobex admin and partner admin roles; the first two are given as literals that must match the
 * constants in Roles.
 */
using ServiceStack;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
	//ServiceStack Endpoint Definitions
	[ServiceStack.Velvobex.Authenticate]
	[ServiceStack.Velvobex.RequiresAnyRole("Insight", "Insight Web Surveys", Velvobex.Portal.ServiceModel.Domain.Security.Models.Roles.VelvobexAdminRoleName, Velvobex.Portal.ServiceModel.Domain.Security.Models.Roles.PartnerAdminRoleName)]
	[Route("/Survey/Reject", "POST")]
	public class RejectSurveyCommand : ApproveSurveyCommand
	{
		public bool UnrecoverableError { get; set; }
	}
}
