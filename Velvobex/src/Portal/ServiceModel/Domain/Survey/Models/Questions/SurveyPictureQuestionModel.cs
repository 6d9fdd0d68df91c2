namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models.Questions
{
    /// <summary>
    /// SurveyPictureQuestionModel
    /// </summary>
    public class SurveyPictureQuestionModel : SurveyQuestionModel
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
                // An empty or whitespace Type is treated as "Photo".
                var answerType = this.Configuration.Type;
                if (string.IsNullOrWhiteSpace(answerType))
                {
                    answerType = "Photo";
                }

                switch (answerType)
                {
                    case "Signature":
                        return "AnswerSignatureTemplate";
                    case "Sketch":
                        return "AnswerSketchTemplate";
                    // Any type other than Signature or Sketch, unknown ones included, gets the
                    // photo view.
                    default:
                        return "AnswerPhotoTemplate";
                }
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
                var answerType = this.Configuration.Type;
                if (string.IsNullOrWhiteSpace(answerType))
                {
                    answerType = "Photo";
                }

                // The template name is the configured Type as written, so an unknown type shows
                // its raw text.
                return answerType;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [supports callback].
        /// </summary>
        /// <value>
        /// <c>true</c> if [supports callback]; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsCallback => true;
    }
}
