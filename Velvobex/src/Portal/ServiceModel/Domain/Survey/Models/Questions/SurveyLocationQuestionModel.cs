using Velvobex.Portal.ServiceModel.Types.Surveys;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyLocationQuestionModel
    /// </summary>
    public class SurveyLocationQuestionModel : SurveyQuestionModel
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
                // Only the view is overridden; all other behaviour is inherited.
                return "AnswerLocationTemplate";
            }
        }
    }
}
