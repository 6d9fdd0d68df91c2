using Velvobex.Portal.ServiceModel.Types.Surveys;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveySldQuestionModel
    /// </summary>
    public class SurveySldQuestionModel : SurveyQuestionModel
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
                // Slider values can be computed by expression and counted for scoring.
                return "AnswerSliderTemplate";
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
                // This template name is what identifies a slider in template lists.
                return "Slider";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has expression.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has expression; otherwise, <c>false</c>.
        /// </value>
        public override bool HasExpression => true;

        /// <summary>
        /// Gets a value indicating whether [supports scoring].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports scoring]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsScoring => true;

        /// <summary>
        /// Gets a value indicating whether [supports automatic fill].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports automatic fill]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsAutoFill => true;

        /// <summary>
        /// Gets a value indicating whether [supports callback].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports callback]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsCallback => true;
    }

}
