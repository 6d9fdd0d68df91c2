using Velvobex.Portal.ServiceModel.Types.Surveys;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyButtonQuestionModel
    /// </summary>
    public class SurveyButtonQuestionModel : SurveyQuestionModel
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
                // This fixed view name is what selects how the button question is shown.
                return "AnswerButtonTemplate";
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
