// Part of the stand-in for the portal's API server: the side menu and the navigation editor's tree
// requests (roots, children, full tree, add, rename, move, content options), and each user's own
// customisations (a grid's layout), which no convention answers.
using ServiceStack.Text;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Portal.Models;
using Velvobex.Portal.ServiceModel.Domain.Portal.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.PortalServer;

public class NavigationEditing(Store store) : IHandler
{
    private readonly ReportsAndDashboards _reports = new(store);

    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        List<NavigationModel> tree() => Navigation(user?.CustomerId, user).NavigationItems;
        switch (request)
        {
            case GetUserNavigation navigation:
                answer = Navigation(navigation.CustomerId ?? user?.CustomerId, user);
                return true;
            case GetNavigationFull or GetNavigationRoots:
                answer = Answers.List(tree());
                return true;
            case GetNavigationChildren children:
                answer = Answers.List(Flatten(tree()).FirstOrDefault(n => n.Id == children.Id)?.Children ?? new());
                return true;
            case GetAddContentOptions:
                answer = new QueryList<ContentModel> { Results = store.All(typeof(ContentModel)).Cast<ContentModel>().ToList() };
                return true;
            case CreateContentNavigationCommand content:
                Add(content.Id, content.Name, content.ContentId);
                return true;
            case CreateSubmenuNavigationCommand submenu:
                Add(submenu.Id, submenu.Name, null);
                return true;
            case UpdateContentNavigationCommand content:
                Entry(content.Id).Name = content.Name;
                Entry(content.Id).ContentId = content.ContentId;
                return true;
            case UpdateSubmenuNavigationCommand submenu:
                Entry(submenu.Id).Name = submenu.Name;
                return true;
            case CreateUserCustomisationCommand saved:
                // A user has one customisation under a Key, whose id names both: a save replaces it.
                store.Remove(Customisation(user, saved.Key));
                store.Add(new UserCustomisationModel { Id = user.UserId + "/" + saved.Key, Key = saved.Key, Customisation = saved.Customisation });
                return true;
            case GetUserCustomisation customisation:
                answer = new QuerySingleton<UserCustomisationModel> { Item = Customisation(user, customisation.Key) };
                return true;
            case MoveNavigationUpCommand up:
                Move(up.Id, -1);
                answer = new object();
                return true;
            case MoveNavigationDownCommand down:
                Move(down.Id, 1);
                answer = new object();
                return true;
        }
        return false;
    }

    private UserCustomisationModel Customisation(SeedUser user, string key) =>
        store.Find(typeof(UserCustomisationModel), user.UserId + "/" + key) as UserCustomisationModel;

    /// <summary>
    /// The side menu: the top entries with their children below them, and the pages they lead to;
    /// without the pages the user may not open (Opens), nor their entries.
    /// </summary>
    private UserNavigationModel Navigation(string customerId, SeedUser user)
    {
        var contents = store.All(typeof(ContentModel)).Cast<ContentModel>().ToLookup(c => Opens(user, c));
        var entries = JsonSerializer.DeserializeFromString<List<NavigationModel>>(JsonSerializer.SerializeToString(
            store.All(typeof(NavigationModel)).Cast<NavigationModel>()
                .Where(n => (n.CustomerId == null || n.CustomerId == customerId) && !contents[false].Any(c => c.Id == n.ContentId)).ToList()));
        foreach (var entry in entries)
            entry.Children = entries.Where(c => c.ParentNavigationId != null && c.ParentNavigationId == entry.Id).OrderBy(c => c.Order).ToList();
        return new UserNavigationModel
        {
            NavigationItems = entries.Where(n => string.IsNullOrEmpty(n.ParentNavigationId)).OrderBy(n => n.Order).ToList(),
            ContentItems = contents[true].ToList(),
        };
    }

    /// <summary>
    /// A content given roles opens for an administrator or a user holding one of them; a page naming a
    /// report or dashboard (its ReportId) for a user who may open that resource, as the reports list
    /// rules; others for everyone.
    /// </summary>
    private bool Opens(SeedUser user, ContentModel content)
    {
        var roles = store.Stored(typeof(ContentRoleModel)).Cast<ContentRoleModel>().Where(l => Values.Same(l.ContentId.ToString(), content.Id))
            .Select(l => (store.Find(typeof(RoleModel), l.RoleId.ToString()) as RoleModel)?.Name).ToList();
        if (roles.Count > 0 && !roles.Concat(ReportsAndDashboards.Administrators).Intersect(user?.Roles ?? new()).Any())
            return false;
        var reportId = content.GetContent() switch
        {
            ReportContent report => report.ReportId.ToString(),
            PageContent page => Values.Text((object)page.Parameters?.GetValueOrDefault("ReportId")),
            _ => null,
        };
        return store.Find(typeof(ResourceModel), reportId) is not ResourceModel resource || _reports.MayOpen(user, resource);
    }

    private static IEnumerable<NavigationModel> Flatten(IEnumerable<NavigationModel> items) =>
        items.SelectMany(n => new[] { n }.Concat(Flatten(n.Children ?? new())));

    private List<NavigationModel> Stored() => store.Stored(typeof(NavigationModel)).Cast<NavigationModel>().ToList();

    private NavigationModel Entry(string id) => Stored().FirstOrDefault(n => n.Id == id)
        ?? throw new ApiError(404, "NotFound", $"No navigation entry has the id {id}.");

    private List<NavigationModel> Siblings(string parentId) => Stored()
        .Where(n => string.IsNullOrEmpty(n.ParentNavigationId) ? string.IsNullOrEmpty(parentId) : n.ParentNavigationId == parentId)
        .OrderBy(n => n.Order).ToList();

    /// <summary>A new entry at the end of its parent's entries (a root entry where there is no parent).</summary>
    private void Add(string parentId, string name, string contentId)
    {
        if (!string.IsNullOrEmpty(parentId))
            Entry(parentId);
        store.Add(new NavigationModel
        {
            Id = Guid.NewGuid().ToString(), Name = name, ContentId = contentId, ParentNavigationId = parentId,
            IsRoot = string.IsNullOrEmpty(parentId), IsSubMenu = contentId == null,
            Order = Siblings(parentId).Select(n => n.Order + 1).DefaultIfEmpty(0).Max(),
        });
    }

    /// <summary>Swaps the entry with its neighbour above (-1) or below (+1); at either end nothing moves.</summary>
    private void Move(string id, int step)
    {
        var siblings = Siblings(Entry(id).ParentNavigationId);
        var at = siblings.FindIndex(n => n.Id == id);
        if (at + step < 0 || at + step >= siblings.Count)
            return;
        for (var i = 0; i < siblings.Count; i++)
            siblings[i].Order = i;
        (siblings[at].Order, siblings[at + step].Order) = (siblings[at + step].Order, siblings[at].Order);
    }
}
