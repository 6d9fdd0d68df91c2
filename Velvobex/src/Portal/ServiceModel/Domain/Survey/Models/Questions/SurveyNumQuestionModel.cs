namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    using System.Globalization;

    /// <summary>
    /// SurveyNumQuestionModel
    /// </summary>
    public class SurveyNumQuestionModel : SurveyQuestionModel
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
                // The numeric input shows a Min–Max range as its placeholder.
                return "AnswerNumericTextboxTemplate";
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
                return "Numeric Input";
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
                // When no limits are set this shows "Number -32768 - 32767". The invariant culture
                // keeps the minus sign the same in every locale.
                return "Number " +
                    this.Configuration.GetConfigValue("Minimum", short.MinValue.ToString(CultureInfo.InvariantCulture)) +
                    " - " +
                    this.Configuration.GetConfigValue("Maximum", short.MaxValue.ToString(CultureInfo.InvariantCulture));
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
        /// Gets a value indicating whether [supports scoring].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports scoring]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsScoring => true;

        /// <summary>
        /// Gets a value indicating whether this instance has expression.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has expression; otherwise, <c>false</c>.
        /// </value>
        public override bool HasExpression => true;
    }
}
