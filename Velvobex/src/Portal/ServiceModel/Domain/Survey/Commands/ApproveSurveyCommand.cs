using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Commands
{
    /// <summary>
    /// Survey.ApproveSurveyCommand
    /// </summary>
    [Route("/Survey/Approve", "POST")]
    [Authenticate]
    [RequiresAnyRole("Insight", "Insight Web Surveys", "GodMode", "KingMode")]
    public class ApproveSurveyCommand : UserBoundPortalCommand
    {
        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
        public string Comment { get; set; }
    }
}
