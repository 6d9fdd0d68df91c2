namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyRadQuestionModel
    /// </summary>
    public class SurveyRadQuestionModel : SurveyQuestionModel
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
                // Horizontal and vertical variants share this view and change only the
                // orientation.
                return "AnswerRadButtonTemplate";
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
                // This template name is what identifies a radio button list.
                return "Radio Button List";
            }
        }

        /// <summary>
        /// Gets a value indicating whether [supports scoring].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports scoring]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsScoring => true;

        /// <summary>
        /// Gets a value indicating whether [supports options].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports options]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsOptions => true;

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
