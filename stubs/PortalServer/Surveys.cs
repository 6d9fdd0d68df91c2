// Part of the stand-in for the portal's API server: the survey requests no convention answers — a
// survey's questions and answers, its authorisation trail, approving or rejecting a survey level by
// level, an answer's approval notes, reassigning or reverting a survey, the users with given roles
// (and a device), the buildings of the chosen areas, and the designer's question templates.
using System.Collections.Concurrent;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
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
    /// <summary>The index of the approval level each survey waits at past the first, by survey id.</summary>
    private readonly ConcurrentDictionary<string, int> _levels = new(StringComparer.OrdinalIgnoreCase);

    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case GetSurveyDetails details when store.Find(typeof(SurveyHeadersModel), details.SurveyHeaderId.ToString()) is SurveyHeadersModel surveyHeader:
                var questions = Questions(surveyHeader.SurveyTemplateId.ToString());
                var answers = AnswersOf(surveyHeader.Id).ToList();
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
                var assigned = Header(assign.Id);
                var owner = (UserModel)store.Find(typeof(UserModel), assign.UserId.ToString())
                    ?? throw new ApiError(404, "NotFound", $"No user has the id {assign.UserId}.");
                (assigned.UserId, assigned.OwnedByName) = (assign.UserId, owner.FullName);
                if (assign.SetIncomplete)
                    (assigned.Status, assigned.Completed) = (assign.SendToDevice ? nameof(SurveyStatus.StartedOnDevice) : nameof(SurveyStatus.StartedOnWeb), null);
                return true;
            case RejectSurveyCommand reject:
                // Rejecting sends the survey back to its surveyor, to start again at the first level.
                var rejected = Header(reject.Id);
                (rejected.Status, rejected.ApprovalStatus, rejected.Rejected) = (nameof(SurveyStatus.Rejected), nameof(SurveyApprovalStatus.NotSubmitted), DateTimeOffset.UtcNow);
                _levels.TryRemove(rejected.Id, out _);
                Trail(rejected.Id, $"Rejected by {user.FullName}", reject.Comment);
                return true;
            case ApproveSurveyCommand approve:
                // Approving moves the survey on to the template's next level, or approves it after the last.
                var approved = Header(approve.Id);
                var level = _levels.GetValueOrDefault(approved.Id);
                Trail(approved.Id, $"Approved (Level {level + 1}) by {user.FullName}", approve.Comment);
                if (Level(approved, level + 1) is { } next)
                {
                    _levels[approved.Id] = level + 1;
                    Trail(approved.Id, $"Awaiting approval (Level {level + 2}): {RoleName(next)}", null);
                    return true;
                }
                (approved.Status, approved.ApprovalStatus, approved.Authorised) = (nameof(SurveyStatus.Approved), nameof(SurveyApprovalStatus.Approved), DateTimeOffset.UtcNow);
                _levels.TryRemove(approved.Id, out _);
                return true;
            case GetAnswerApprovalNotes notes:
                answer = new ScalarResponse<string> { Value = (store.Find(typeof(SurveyAnswerModel), notes.Id) as SurveyAnswerModel)?.ApprovalNotes };
                return true;
            case AddSurveyApprovalNote note:
                // A line of the answer's approval notes, named by its writer; the answer's own Notes stay.
                var noted = store.Find(typeof(SurveyAnswerModel), note.SurveyAnswerId) as SurveyAnswerModel
                    ?? throw new ApiError(404, "NotFound", $"No survey answer has the id {note.SurveyAnswerId}.");
                noted.ApprovalNotes += $"{user.FullName}: {note.Notes}\n";
                return true;
            case GetUsersWithRoles withRoles:
                // A user's devices are those assigned to or last signed in to by them; only authorised ones count.
                var owners = store.All(typeof(DeviceModel)).Cast<DeviceModel>().Where(d => d.IsAuthorised)
                    .SelectMany(new Devices(store).UsersOf).OfType<UserModel>().Select(u => u.Id).ToHashSet(StringComparer.OrdinalIgnoreCase);
                var users = store.All(typeof(UserModel)).Cast<UserModel>()
                    .Where(u => withRoles.RoleNames is not { Count: > 0 } || u.Roles?.Intersect(withRoles.RoleNames, StringComparer.OrdinalIgnoreCase).Any() == true)
                    .Where(u => !Values.Same(u.Id, withRoles.ExcludeUserId?.ToString()))
                    .Where(u => !withRoles.OnlyWithActiveDevices || owners.Contains(u.Id)).ToList();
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

    /// <summary>
    /// The survey list's rows, each with its template's TemplateConfig and the count of its answers
    /// given (joins in the real server); a survey header whose CanApprove says whether the user holds
    /// the role of the approval level it waits at.
    /// </summary>
    public IEnumerable<object> Rows(object request, SeedUser user, Type m, IEnumerable<object> rows) => request switch
    {
        GetSurveyHeaders => rows.OfType<SurveyHeadersModel>().Select(header =>
        {
            header.TemplateConfig = (store.Find(typeof(SurveyTemplateModel), header.SurveyTemplateId.ToString()) as SurveyTemplateModel)?.TemplateConfig;
            header.Answers = AnswersOf(header.Id).Count(a => !string.IsNullOrEmpty(a.Value));
            return header;
        }),
        GetSurveyHeader => rows.OfType<SurveyHeaderModel>().Select(header =>
        {
            header.CanApprove = header.ApprovalStatus == nameof(SurveyApprovalStatus.AwaitingApproval)
                && Level(header, _levels.GetValueOrDefault(header.Id)) is { } level && user.Roles?.Contains(RoleName(level)) == true;
            return header;
        }),
        _ => rows,
    };

    private SurveyHeadersModel Header(string id) => store.Find(typeof(SurveyHeadersModel), id) as SurveyHeadersModel
        ?? throw new ApiError(404, "NotFound", $"No survey has the id {id}.");

    private IEnumerable<SurveyAnswerModel> AnswersOf(string surveyHeaderId) => store.Stored(typeof(SurveyAnswerModel))
        .Cast<SurveyAnswerModel>().Where(a => Values.Same(a.SurveyHeaderId, surveyHeaderId));

    /// <summary>The survey template's approval level at the index, in the levels' order; null past the last.</summary>
    private ApprovalLevelConfig Level(SurveyHeaderModel survey, int index) =>
        (store.Find(typeof(SurveyTemplateModel), survey.SurveyTemplateId.ToString()) as SurveyTemplateModel)?.TemplateConfig?.ApprovalConfig?.Levels
            ?.OrderBy(l => l.Index).ElementAtOrDefault(index);

    private string RoleName(ApprovalLevelConfig level) => (store.Find(typeof(RoleModel), level.RoleId) as RoleModel)?.Name;

    /// <summary>A row of the survey's approval trail, as the Approvals dialog lists it, with the comment where one was given.</summary>
    private void Trail(string surveyHeaderId, string description, string comment) => store.Add(new SurveyAuthorisationTrailModel
    {
        Id = Guid.NewGuid().ToString(), SurveyHeaderId = surveyHeaderId, Date = DateTimeOffset.UtcNow,
        Description = string.IsNullOrEmpty(comment) ? description : $"{description}: {comment}",
    });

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
}
