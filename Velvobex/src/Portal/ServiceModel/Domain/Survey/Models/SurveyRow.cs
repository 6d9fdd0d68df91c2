/*
 * One node of the survey tree: a question, its answer and its child rows.
 */
using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    public class SurveyRow
    {
        public SurveyAnswerModel Answer { get; set; }
        public SurveyQuestionModel Question { get; set; }
        public List<SurveyRow> Children { get; set; }
    }
}
