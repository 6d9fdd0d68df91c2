// Part of the stand-in for the portal's API server: the survey entries of Administration that no
// convention answers — whether a template may be designed (the customer's designer feature for its
// product), cloning a template with its questions, the projects a template is assigned to, the
// approval and rejection e-mails, the templates by name for home items, and a home item's action.
using ServiceStack.Text;
using Velvobex.Portal.FrameworkModel.Services;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.Surveys;

namespace Velvobex.PortalServer;

public class SurveyAdministration(Store store) : IHandler, IRows
{
    /// <summary>The projects each template is assigned to, by template id.</summary>
    private readonly Dictionary<string, HashSet<string>> _projects = new(StringComparer.OrdinalIgnoreCase);

    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case CloneSurveyTemplate clone:
                var original = Templates().FirstOrDefault(t => Values.Same(t.Id, clone.Model?.Id))
                    ?? throw new ApiError(404, "NotFound", $"No survey template has the id {clone.Model?.Id}.");
                var copy = Copy(original);
                (copy.Id, copy.Name, copy.Status, copy.Created, copy.Updated) = (clone.NewId, clone.NewName, SurveyTemplateStatus.Draft, DateTimeOffset.UtcNow, null);
                store.Add(copy);
                // The questions are copied under new ids, each under the copy of its parent.
                var questions = store.Stored(typeof(SurveyQuestionModel)).Cast<SurveyQuestionModel>().Where(q => Values.Same(q.SurveyTemplateId, original.Id)).ToList();
                var ids = questions.ToDictionary(q => q.Id, _ => Guid.NewGuid().ToString(), StringComparer.OrdinalIgnoreCase);
                foreach (var question in questions.Select(q => Copy(q)))
                {
                    (question.Id, question.SurveyTemplateId) = (ids[question.Id], copy.Id);
                    question.ParentSurveyQuestionId = question.ParentSurveyQuestionId != null && ids.TryGetValue(question.ParentSurveyQuestionId, out var parent) ? parent : question.ParentSurveyQuestionId;
                    store.Add(question);
                }
                return true;
            case CreateUpdateSurveyTemplate save:
                // Keeps the project assignments; the template itself is stored by the rules, a new one
                // stamped with the time it was created.
                if (!Templates().Any(t => Values.Same(t.Id, save.Id)))
                    save.Created ??= DateTimeOffset.UtcNow;
                var assigned = Assigned(save.Id);
                assigned.UnionWith(save.ProjectsToAssign?.Select(p => p.Id) ?? []);
                assigned.ExceptWith(save.ProjectsToUnassign?.Select(p => p.Id) ?? []);
                return false;
            case GetProjectsBySurveyTemplate byTemplate:
                var projects = store.All(typeof(ProjectModel)).Cast<ProjectModel>()
                    .Where(p => Assigned(byTemplate.SurveyTemplateId).Contains(p.Id) == byTemplate.Assigned).ToList();
                answer = Answers.List(projects);
                return true;
            case GetSurveyTemplatesLight light:
                var named = Templates().Where(t => (t.Deleted != null) == light.Deleted)
                    .Select(t => new ReferenceObject { Id = Guid.Parse(t.Id), Name = t.Name }).ToList();
                answer = Answers.List(named);
                return true;
            case GetSurveyApprovalTemplates read:
                answer = new QuerySingleton<SurveyApprovalTemplatesModel> { Item = Email(read.ForApproval) ?? new SurveyApprovalTemplatesModel { ForApproval = read.ForApproval } };
                return true;
            case UpdateSurveyApprovalTemplates update:
                if (update.Model == null)
                    throw new ApiError(400, "NotEmpty", "UpdateSurveyApprovalTemplates carries no templates.");
                if (Email(update.Model.ForApproval) is { } previous)
                    store.Remove(previous);
                store.Add(update.Model);
                return true;
            case CreateUpdateHomeItem item:
                // The action and its options are kept in the item's Config, where the dialog reads them.
                var home = store.Find(typeof(HomeItemModel), item.Id) as HomeItemModel;
                if (home == null)
                    store.Add(home = new HomeItemModel { Id = item.Id ?? Guid.NewGuid().ToString() });
                Values.Copy(item, home, null, "Id");
                home.Config = new HomeItemConfig
                {
                    Function = item.ActionType, ConfirmationQuestion = item.ConfigConfirmationQuestion,
                    SingleInstance = new HomeItemSingleInstance { Enabled = item.ConfigSingleInstanceEnabled, BackAction = item.ConfigSingleInstanceBackAction },
                };
                return true;
        }
        return false;
    }

    /// <summary>A template's rows say whether it may be designed: the customer's designer feature for its product.</summary>
    public IEnumerable<object> Rows(object request, SeedUser user, Type m, IEnumerable<object> rows)
    {
        if (request is not (GetSurveyTemplates or GetSurveyTemplate))
            return rows;
        var survey = store.All(typeof(CustomerModel)).Cast<CustomerModel>().FirstOrDefault(c => c.CustomerId == user?.CustomerId)?.Features?.Survey;
        return rows.OfType<SurveyTemplateModel>().Select(t =>
        {
            t.IsSurveyDesignerEnabled = survey?.GetConfigForProduct(t.Product)?.DesignerEnabled == true;
            return t;
        });
    }

    private IEnumerable<SurveyTemplateModel> Templates() => store.Stored(typeof(SurveyTemplateModel)).Cast<SurveyTemplateModel>();

    private HashSet<string> Assigned(string templateId)
    {
        lock (_projects)
            return _projects.TryGetValue(templateId ?? "", out var set) ? set : _projects[templateId ?? ""] = new(StringComparer.OrdinalIgnoreCase);
    }

    private SurveyApprovalTemplatesModel Email(bool forApproval) =>
        store.Stored(typeof(SurveyApprovalTemplatesModel)).Cast<SurveyApprovalTemplatesModel>().FirstOrDefault(t => t.ForApproval == forApproval);

    /// <summary>A copy of an entity as its own type.</summary>
    private static T Copy<T>(T entity) =>
        (T)JsonSerializer.DeserializeFromString(JsonSerializer.SerializeToString(entity, entity.GetType()), entity.GetType());

}
