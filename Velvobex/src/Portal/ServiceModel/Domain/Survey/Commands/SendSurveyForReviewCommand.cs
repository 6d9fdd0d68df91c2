/*
 * Defines three survey review messages. SendSurveyForReviewCommand is the authenticated POST to
 * /Survey/Review, open to the same four roles as rejecting a survey. SurveySentForReviewEvent and
 * SendSurveyReportPreviewToAuthorCommand have no route, carry Id, CustomerId and UserId
 * themselves, and are marked NoAuthenticate. Shared interfaces let code written against
 * ISurveySentForReviewMessage handle the command and the event alike, and
 * ISurveyRequiringFullSyncMessage covers all three.
 */
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
	[ServiceStack.Velvobex.Authenticate]
	[ServiceStack.Velvobex.RequiresAnyRole("Insight", "Insight Web Surveys", Velvobex.Portal.ServiceModel.Domain.Security.Models.Roles.VelvobexAdminRoleName, Velvobex.Portal.ServiceModel.Domain.Security.Models.Roles.PartnerAdminRoleName)]
	[Route("/Survey/Review", "POST")]
	public class SendSurveyForReviewCommand : UserBoundPortalCommand, ISurveySentForReviewMessage, ISurveyRequiringFullSyncMessage
	{
		public Guid UserId { get; set; }
	}

	[NoAuthenticate]
	public class SurveySentForReviewEvent : ICommand, IMessage, ISurveySentForReviewMessage, ISurveyRequiringFullSyncMessage
	{
		public string Id { get; set; }
		public string CustomerId { get; set; }
		public Guid UserId { get; set; }
	}

	[NoAuthenticate]
	public class SendSurveyReportPreviewToAuthorCommand : ICommand, IMessage, ISurveyRequiringFullSyncMessage
	{
		public string Id { get; set; }
		public string CustomerId { get; set; }
		public Guid UserId { get; set; }
		public string SurveyNumber { get; set; }
	}
}
