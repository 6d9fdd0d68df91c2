using Velvobex.Portal.ServiceModel.Types.Surveys;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyChkQuestionModel
    /// </summary>
    public class SurveyChkQuestionModel : SurveyQuestionModel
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
                // Same checkbox view and template name for every checkbox question.
                return "AnswerCheckboxTemplate";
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
                return "Checkbox";
            }
        }

        /// <summary>
        /// Gets a value indicating whether [supports callback].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [supports callback]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsCallback => true;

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
    }
}
