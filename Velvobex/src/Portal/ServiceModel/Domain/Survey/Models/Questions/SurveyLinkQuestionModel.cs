namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyLinkQuestionModel
    /// </summary>
    public class SurveyLinkQuestionModel : SurveyQuestionModel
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
                // Read-only: a link shows content and takes no answer.
                return "AnswerLinkTemplate";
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
