namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{

    /// <summary>
    /// SurveyRadHQuestionModel
    /// </summary>
    public class SurveyRadHQuestionModel : SurveyRadQuestionModel
    {
        /// <summary>
        /// Gets the options orientation.
        /// </summary>
        /// <value>
        /// The options orientation.
        /// </value>
        public override string OptionsOrientation => "Horizontal";
    }
}
