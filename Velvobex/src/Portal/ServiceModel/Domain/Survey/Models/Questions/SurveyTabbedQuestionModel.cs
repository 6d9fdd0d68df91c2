namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyTabbedQuestionModel
    /// </summary>
    public class SurveyTabbedQuestionModel : SurveyQuestionModel
    {
        /// <summary>
        /// Gets the name of the answer view.
        /// </summary>
        /// <value>
        /// The name of the answer view.
        /// </value>
        public override string AnswerViewName
        {
            get
            {
                // A section container. It is the only type shown here that supports a scoring
                // summary.
                return "AnswerTabbedTemplate";
            }
        }

        /// <summary>
        /// Gets the name of the template.
        /// </summary>
        /// <value>
        /// The name of the template.
        /// </value>
        public override string TemplateName
        {
            get
            {
                // Read-only, since the section's children take the answers.
                return "Section";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ready only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is ready only; otherwise, <c>false</c>.
        /// </value>
        public override bool IsReadOnly => true;

        /// <summary>
        /// Gets a value indicating whether [supports automatic fill].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports automatic fill]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsAutoFill => true;

        /// <summary>
        /// Gets a value indicating whether [supports scoring summary].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports scoring summary]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsScoringSummary => true;
    }
}
