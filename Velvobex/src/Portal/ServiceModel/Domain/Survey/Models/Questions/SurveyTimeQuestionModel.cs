/*
 * Describes a time-picker question. It uses the textbox answer view and takes its placeholder from
 * configuration, and it turns on the empty message, autofill, callbacks and expressions.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyTimeQuestionModel
    /// </summary>
    public class SurveyTimeQuestionModel : SurveyQuestionModel
    {
        public override string AnswerViewName
        {
            get
            {
                // Shares the textbox view with the date question.
                return "AnswerTextboxTemplate";
            }
        }

        public override string TemplateName
        {
            get
            {
                return "Time Picker";
            }
        }

        public override string Placeholder
        {
            get
            {
                // When no Format value is configured, falls back to HH:mm, a 24-hour
                // hours-and-minutes pattern.
                return this.Configuration.GetConfigValue("Format", "HH:mm");
            }
        }

        /// <summary>
        /// Shows the empty-answer message, as the date question does.
        /// </summary>
        public override bool ShowEmptyMessage => true;

        public override bool SupportsAutoFill => true;

        public override bool SupportsCallback => true;

        public override bool HasExpression => true;
    }
}
