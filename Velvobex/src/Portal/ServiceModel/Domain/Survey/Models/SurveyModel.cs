/*
 * Turns flat lists of survey answers and questions into a tree of SurveyRow nodes, each pairing a
 * question with its answer and holding child rows. The constructor stores the lists and header,
 * then calls BuildHierarchy once for the chosen starting point. BuildHierarchy recurses, using
 * GetChildAnswerId to decide whether each answer's children come from child answers or child
 * questions.
 */
using System.Collections.Generic;
using System.Linq;
using Velvobex.Portal.ServiceModel.Extensions;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    public class SurveyModel
    {
        /// <summary>
        /// Blank or whitespace ids become null, so an empty parentAnswerId selects the question
        /// branch and an empty parentQuestionId selects top-level questions.
        /// </summary>
        public SurveyModel(List<SurveyAnswerModel> answers, List<SurveyQuestionModel> questions,
            SurveyHeaderModel surveyHeader, string parentQuestionId, string parentAnswerId)
        {
            Answers = answers;
            Questions = questions;
            SurveyHeader = surveyHeader;

            Rows = BuildHierarchy(string.IsNullOrWhiteSpace(parentQuestionId) ? null : parentQuestionId,
                string.IsNullOrWhiteSpace(parentAnswerId) ? null : parentAnswerId, answers, questions);
        }

        public List<SurveyAnswerModel> Answers { get; private set; } = new List<SurveyAnswerModel>();
        public List<SurveyQuestionModel> Questions { get; private set; } = new List<SurveyQuestionModel>();
        public List<SurveyRow> Rows { get; set; } = new List<SurveyRow>();
        public string PageTitle { get; internal set; }
        public string PageSecondaryTitle { get; set; }
        public string PageScoringLabel { get; set; }
        public SurveyHeaderModel SurveyHeader { get; private set; }

        public List<SurveyRow> BuildHierarchy(string parentQuestionId, string parentAnswerId,
            List<SurveyAnswerModel> answers, List<SurveyQuestionModel> questions)
        {
            var rows = new List<SurveyRow>();
            // Answer branch: takes answers whose parent is parentAnswerId and pairs each with its
            // question by comparing SurveyQuestionId as text to the question Id. It orders by
            // RepeatableItemIndex, then SortOrder, so each repeated item's questions stay
            // together. Answers with no matching question drop out of the join.
            if (!string.IsNullOrWhiteSpace(parentAnswerId))
            {
                rows = answers
                    .Join(questions,
                        answer => answer.SurveyQuestionId.ToString(),
                        question => question.Id,
                        (answer, question) => new { answer, question })
                    .Where(item => item.answer.ParentSurveyAnswerId == parentAnswerId)
                    .OrderBy(item => item.answer.RepeatableItemIndex)
                    .ThenBy(item => item.question.SortOrder)
                    .Select(item => new SurveyRow()
                    {
                        Question = item.question,
                        Answer = item.answer,
                        Children = BuildHierarchy(item.question.Id, GetChildAnswerId(item.answer, answers), answers,
                            questions)
                    })
                    .ToList();
            }
            else
            {
                // Question branch: takes questions whose parent equals parentQuestionId, which is
                // null at the top level, and keeps only those that have an answer. With an empty
                // answers list the result is empty.
                rows = questions
                    .Where(x => x.ParentSurveyQuestionId == parentQuestionId)
                    .OrderBy(x => x.SortOrder)
                    .Select(validQuestion =>
                    {
                        // Matches by Guid and takes the first answer for this question anywhere in
                        // the list, not one under a particular parent answer.
                        var answer = answers.FirstOrDefault(x => x.SurveyQuestionId == validQuestion.Id.AsGuid());
                        return (answer == null)
                            ? null
                            : new SurveyRow()
                            {
                                Question = validQuestion,
                                Answer = answer,
                                Children = BuildHierarchy(validQuestion.Id, GetChildAnswerId(answer, answers), answers,
                                    questions)
                            };
                    })
                    .Where(row => row != null)
                    .ToList();
            }

            return rows;
        }

        /// <summary>
        /// Returns the answer's Id only when some answer names it as ParentSurveyAnswerId. For
        /// answer A with children B and C it gives A's Id, and the next level is built from B and
        /// C. For an answer with no children it gives null, so the next level is built from child
        /// questions.
        /// </summary>
        private string GetChildAnswerId(SurveyAnswerModel answer, List<SurveyAnswerModel> answers)
        {
            var isParentAnswer = answers.Any(x => x.ParentSurveyAnswerId == answer.Id);
            if (!isParentAnswer)
                return null;

            return answer.Id;
        }
    }
}
