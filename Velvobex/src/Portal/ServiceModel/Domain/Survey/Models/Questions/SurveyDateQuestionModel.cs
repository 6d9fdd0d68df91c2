namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// DateQuestionModel
    /// </summary>
    public class SurveyDateQuestionModel : SurveyQuestionModel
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
                // Dates reuse the plain textbox view, and the format below is shown as the
                // placeholder.
                return "AnswerTextboxTemplate";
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
                return "Date Picker";
            }
        }

        /// <summary>
        /// Gets the placeholder.
        /// </summary>
        /// <value>
        /// The placeholder.
        /// </value>
        public override string Placeholder
        {
            get
            {
                // Shows the configured "Format" value; when it is not set, "dd MMM yyyy" is used.
                return this.Configuration.GetConfigValue("Format", "dd MMM yyyy");
            }
        }

        /// <summary>
        /// Gets a value indicating whether [show empty message].
        /// </summary>
        /// <value>
        /// <c>true</c> if [show empty message]; otherwise, <c>false</c>.
        /// </value>
        public override bool ShowEmptyMessage => true;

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

        /// <summary>
        /// Gets a value indicating whether this instance has expression.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has expression; otherwise, <c>false</c>.
        /// </value>
        public override bool HasExpression => true;
    }
}
