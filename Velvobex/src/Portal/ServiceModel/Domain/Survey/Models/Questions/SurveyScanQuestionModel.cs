using Velvobex.Portal.ServiceModel.Types.Surveys;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyScanQuestionModel
    /// </summary>
    public class SurveyScanQuestionModel : SurveyQuestionModel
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
                // The scan view pairs with the "Textbox" template name, so scanned values show
                // like text.
                return "AnswerScanTemplate";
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
                // This template name is shared with the plain textbox.
                return "Textbox";
            }
        }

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
