using Velvobex.Portal.ServiceModel.Types.Surveys;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyHiddenQuestionModel
    /// </summary>
    public class SurveyHiddenQuestionModel : SurveyQuestionModel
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
                // Hidden questions have no user input and hold computed values through their
                // expression.
                return "AnswerHiddenTemplate";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ready only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is ready only; otherwise, <c>false</c>.
        /// </value>
        public override bool IsReadOnly { get => true; }

        /// <summary>
        /// Gets a value indicating whether this instance has expression.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has expression; otherwise, <c>false</c>.
        /// </value>
        public override bool HasExpression { get => true; }

        /// <summary>
        /// Gets a value indicating whether [supports scoring].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports scoring]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsScoring => true;

        /// <summary>
        /// Gets a value indicating whether [supports callback].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports callback]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsCallback => true;
    }

}
