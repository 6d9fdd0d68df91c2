namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    using Velvobex.Portal.ServiceModel.Types.Surveys;

    /// <summary>
    /// SurveyTxtQuestionModel
    /// </summary>
    /// <seealso cref="Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions.SurveyQuestionModel" />
    public class SurveyTxtQuestionModel : SurveyQuestionModel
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
                // The single-line text answer.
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
                return "Textbox";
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
                // Email fields show a fixed hint. Other fields show Minimum in a text that reads
                // as an upper bound, so "Text up to 50 characters" appears when Minimum is 50.
                return this.Configuration.IsEmailAddress ? "Email Address" : "Text up to " + this.Configuration.Minimum + " characters";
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
