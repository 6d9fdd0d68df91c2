namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyRadVQuestionModel
    /// </summary>
    /// <seealso cref="SurveyRadQuestionModel" />
    public class SurveyRadVQuestionModel : SurveyRadQuestionModel
    {
        /// <summary>
        /// Gets the options orientation.
        /// </summary>
        /// <value>
        /// The options orientation.
        /// </value>
        public override string OptionsOrientation => "Vertical";
    }
}
