/*
 * Tracks survey approval: not submitted, awaiting approval or approved, numbered 0 to 2.
 */
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.ServiceModel.Types.Surveys
{
    public enum SurveyApprovalStatus
    {
        [HtmlColour("secondary")]
        NotSubmitted,

        [HtmlColour("warning")]
        AwaitingApproval,

        [HtmlColour("success")]
        Approved
    }
}
