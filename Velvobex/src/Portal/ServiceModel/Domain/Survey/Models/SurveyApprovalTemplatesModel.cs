using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    /// <summary>The email sent when a survey is approved (or rejected).</summary>
    public class SurveyApprovalTemplatesModel
    {
        public EmailTemplate SurveyApprovalEmail { get; set; } = new();

        /// <summary>True for the approval e-mail, false for the rejection one, as GetSurveyApprovalTemplates was asked.</summary>
        public bool ForApproval { get; set; }
    }
}
