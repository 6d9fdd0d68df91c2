// Part of the stand-in for the portal's API server: the survey requests no convention answers — a
// survey's questions and answers, its authorisation trail, reassigning or reverting a survey, the
// users with given roles, the buildings of the chosen areas, and the designer's question templates.
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.Surveys;

namespace Velvobex.PortalServer;

public class Surveys(Store store) : IHandler, IRows
{
    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case GetSurveyDetails details when store.Find(typeof(SurveyHeadersModel), details.SurveyHeaderId.ToString()) is SurveyHeadersModel surveyHeader:
                var questions = Questions(surveyHeader.SurveyTemplateId.ToString());
                var answers = store.Stored(typeof(SurveyAnswerModel)).Cast<SurveyAnswerModel>()
                    .Where(a => Values.Same(a.SurveyHeaderId, surveyHeader.Id)).ToList();
                // An answer shows its question's label, number and template (a join in the real server).
                foreach (var (a, q) in answers.Join(questions, a => a.SurveyQuestionId.ToString(), q => q.Id, (a, q) => (a, q), StringComparer.OrdinalIgnoreCase))
                    (a.Label, a.QuestionNumber, a.QuestionTemplate) = (q.Label, q.QuestionNumber, q.Template.ToString());
                answer = new QuerySingleton<SurveyModel>
                {
                    Item = new SurveyModel(answers, questions,
                        (SurveyHeaderModel)Store.As(surveyHeader, typeof(SurveyHeaderModel)), null, details.ParentAnswerId?.ToString()),
                };
                return true;
            case AssignSurveyCommand assign:
                var assigned = store.Find(typeof(SurveyHeadersModel), assign.Id) as SurveyHeadersModel
                    ?? throw new ApiError(404, "NotFound", $"No survey has the id {assign.Id}.");
                var owner = (UserModel)store.Find(typeof(UserModel), assign.UserId.ToString())
                    ?? throw new ApiError(404, "NotFound", $"No user has the id {assign.UserId}.");
                (assigned.UserId, assigned.OwnedByName) = (assign.UserId, owner.FullName);
                if (assign.SetIncomplete)
                    (assigned.Status, assigned.Completed) = (assign.SendToDevice ? nameof(SurveyStatus.StartedOnDevice) : nameof(SurveyStatus.StartedOnWeb), null);
                return true;
            case GetUsersWithRoles withRoles:
                var users = store.All(typeof(UserModel)).Cast<UserModel>()
                    .Where(u => withRoles.RoleNames is not { Count: > 0 } || u.Roles?.Intersect(withRoles.RoleNames, StringComparer.OrdinalIgnoreCase).Any() == true)
                    .Where(u => !Values.Same(u.Id, withRoles.ExcludeUserId?.ToString())).ToList();
                answer = Answers.List(users);
                return true;
            case GetBuildingsByAreas byAreas:
                var buildings = store.All(typeof(BuildingModel)).Cast<BuildingModel>()
                    .Where(b => byAreas.AreaIds is not { Count: > 0 } || byAreas.AreaIds.Contains(b.AreaId, StringComparer.OrdinalIgnoreCase)).ToList();
                answer = Answers.List(buildings);
                return true;
            case GetSurveyQuestionTemplates templates:
                // The built-in templates are the questions of no survey template.
                answer = Tree(Questions(templates.BuiltIn ? null : templates.SurveyTemplateId), null);
                return true;
            case UpdateSurveyTemplateQuestions changes:
                foreach (var change in changes.Changes ?? new())
                {
                    if (store.Find(typeof(SurveyQuestionModel), change.Id) is { } stored)
                        store.Remove(stored);
                    if (change.Deleted)
                        continue;
                    change.SurveyTemplateId = changes.Id;
                    store.Add(change);
                }
                return true;
        }
        return false;
    }

    /// <summary>The survey list's rows, each with its template's TemplateConfig (a join in the real server).</summary>
    public IEnumerable<object> Rows(object request, SeedUser user, Type m, IEnumerable<object> rows) => request is GetSurveyHeaders
        ? rows.OfType<SurveyHeadersModel>().Select(header =>
        {
            header.TemplateConfig = (store.Find(typeof(SurveyTemplateModel), header.SurveyTemplateId.ToString()) as SurveyTemplateModel)?.TemplateConfig;
            return header;
        })
        : rows;

    private List<SurveyQuestionModel> Questions(string surveyTemplateId) => store.Stored(typeof(SurveyQuestionModel))
        .Cast<SurveyQuestionModel>().Where(q => Values.Same(q.SurveyTemplateId, surveyTemplateId)).ToList();

    /// <summary>The questions under the parent in their order, each that can hold children with its own.</summary>
    private static SurveyQuestionModelCollection Tree(List<SurveyQuestionModel> questions, string parentId)
    {
        var level = new SurveyQuestionModelCollection(questions.Where(q => Values.Same(q.ParentSurveyQuestionId, parentId)).OrderBy(q => q.SortOrder));
        foreach (var question in level.Where(q => q.CanHaveChildren))
            question.Children = Tree(questions, question.Id);
        return level;
    }

    /// <summary>Ids compare without case; no id and an empty one are the same.</summary>
}
