namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyListPickerQuestionModel
    /// </summary>
    public class SurveyListPickerQuestionModel : SurveyQuestionModel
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
                // A list picker takes options and relations, and shows an empty-answer message.
                return "AnswerListPickerTemplate";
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
                // This name is what identifies a list picker in template lists.
                return "List Picker";
            }
        }

        /// <summary>
        /// Gets a value indicating whether [supports options].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [supports options]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsOptions => true;

        /// <summary>
        /// Gets a value indicating whether [supports relations].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports relations]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsRelations => true;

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
        /// Gets a value indicating whether [show empty message].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show empty message]; otherwise, <c>false</c>.
        /// </value>
        public override bool ShowEmptyMessage => true;
    }
}
