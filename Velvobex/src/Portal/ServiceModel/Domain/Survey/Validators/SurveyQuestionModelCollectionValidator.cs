/*
 * Validates a survey question collection as a whole, rejecting it when any two of its questions
 * share a Name.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Validators;

public class SurveyQuestionModelCollectionValidator : AbstractValidator<SurveyQuestionModelCollection>
{
    public SurveyQuestionModelCollectionValidator()
    {
        RuleFor(questions => questions)
            .Must(HaveUniqueNames)
            .WithMessage("All questions must have unique names.");
    }

    /// <summary>
    /// Groups AllQuestions by Name using ordinal, case-sensitive string keys, so names "A","B","A"
    /// give group "A" with two members and the collection fails, while "a","A" passes; two
    /// questions with null names also form one group and fail.
    /// </summary>
    private bool HaveUniqueNames(SurveyQuestionModelCollection questions)
    {
        // A null collection passes here and is left to other rules.
        if (questions == null)
        {
            return true;
        }

        var duplicates = questions.AllQuestions
            .GroupBy(q => q.Name)
            .Where(group => group.Count() > 1)
            .Select(group => group.Key)
            .ToList();

        return !duplicates.Any();
    }
}
