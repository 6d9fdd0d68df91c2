using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    /// <summary>
    /// The answer to one question of a survey. Value holds the answer as text; the typed slots hold
    /// it for the question types that need them.
    /// </summary>
    public class SurveyAnswerModel : PortalModel
    {
        public string SurveyHeaderId { get; set; }
        public Guid SurveyQuestionId { get; set; }
        public string ParentSurveyAnswerId { get; set; }
        public int RepeatableItemIndex { get; set; }
        public string Value { get; set; }
        public int? Value_Int { get; set; }
        public long? Value_Long { get; set; }
        public decimal? Value_Decimal { get; set; }
        public bool? Value_Boolean { get; set; }
        public DateTime? Value_DateTime { get; set; }
        public DateTimeOffset? Value_DateTimeOffset { get; set; }
        public Guid? Value_Guid { get; set; }
        public string Notes { get; set; }
        public string ApprovalNotes { get; set; }
        public string QuestionNumber { get; set; }
        public string Number { get; set; }
        public string Label { get; set; }
        public string SectionScoringLabel { get; set; }
        public int SectionProgress { get; set; }
        public byte[] Thumbnail { get; set; }
        public int Pictures { get; set; }

        /// <summary>The name of the question's template (SurveyQuestionTemplate), which picks the component that shows it.</summary>
        public string QuestionTemplate { get; set; }

        /// <summary>False when the question's display condition does not hold, so it is not shown; null when it has none.</summary>
        public bool? DependencyConditionMatch { get; set; }
    }
}
