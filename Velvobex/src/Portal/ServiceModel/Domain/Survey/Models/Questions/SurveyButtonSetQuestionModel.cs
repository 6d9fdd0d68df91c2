/*
 * Describes a button set question: read-only, offering options, and rendered through the
 * AnswerButtonSetTemplate view.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyButtonSetQuestionModel
    /// </summary>
    public class SurveyButtonSetQuestionModel : SurveyQuestionModel
    {
        public override string AnswerViewName
        {
            get
            {
                return "AnswerButtonSetTemplate";
            }
        }

        public override bool IsReadOnly => true;

        /// <summary>
        /// Unlike the plain button question, this type turns option support on.
        /// </summary>
        public override bool SupportsOptions { get => true; }
    }
}
