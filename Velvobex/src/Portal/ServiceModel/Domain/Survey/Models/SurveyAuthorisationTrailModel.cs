/*
 * An entry recorded against a survey header, SurveyHeaderId: a description and when it happened.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    public class SurveyAuthorisationTrailModel : PortalModel
    {
        public string SurveyHeaderId { get; set; }
        public string Description { get; set; }
        public DateTimeOffset Date { get; set; }
    }
}
