namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyLabelQuestionModel
    /// </summary>
    public class SurveyLabelQuestionModel : SurveyQuestionModel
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
                // Read-only, so a label only shows text.
                return "AnswerLabelTemplate";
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
                // This name is what identifies a label in template lists.
                return "Label";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ready only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is ready only; otherwise, <c>false</c>.
        /// </value>
        public override bool IsReadOnly => true;
    }
}
