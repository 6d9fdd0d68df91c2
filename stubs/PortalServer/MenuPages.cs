// Part of the stand-in for the portal's API server: the side menu's design-mode editing — adding or
// changing a page or folder (UpdatePageCommand), deleting one with what lies under it, and moving
// one to another place among its siblings or under another folder (ReorderPageCommand).
using ServiceStack.Text;
using Velvobex.Portal.Blazor.Pages.Viewers;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.PortalServer;

public class MenuPages(Store store) : IHandler
{
    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case UpdatePageCommand page:
                answer = new ScalarResponse<string> { Value = Update(page, user) };
                return true;
            case DeletePageCommand delete:
                foreach (var entry in Below(Entry(delete.Id)).ToList())
                {
                    store.Remove(entry);
                    if (entry.ContentId != null && store.Find(typeof(ContentModel), entry.ContentId) is { } content)
                        store.Remove(content);
                }
                return true;
            case ReorderPageCommand reorder:
                Reorder(reorder);
                return true;
        }
        return false;
    }

    private List<NavigationModel> Stored() => store.Stored(typeof(NavigationModel)).Cast<NavigationModel>().ToList();

    private NavigationModel Entry(string id) => Stored().FirstOrDefault(n => n.Id == id)
        ?? throw new ApiError(404, "NotFound", $"No navigation entry has the id {id}.");

    private IEnumerable<NavigationModel> Below(NavigationModel entry) =>
        new[] { entry }.Concat(Stored().Where(n => n.ParentNavigationId == entry.Id).SelectMany(Below));

    private List<NavigationModel> Siblings(string parentId) => Stored()
        .Where(n => string.IsNullOrEmpty(n.ParentNavigationId) ? string.IsNullOrEmpty(parentId) : n.ParentNavigationId == parentId)
        .OrderBy(n => n.Order).ToList();

    /// <summary>Renames an entry (and sets its page's Url), or adds it last under its parent; answers the page's Url.</summary>
    private string Update(UpdatePageCommand page, SeedUser user)
    {
        var entry = Stored().FirstOrDefault(n => n.Id == page.Id);
        if (entry == null)
        {
            if (!string.IsNullOrEmpty(page.ParentNavigationId))
                Entry(page.ParentNavigationId);
            entry = new NavigationModel
            {
                Id = page.Id, CustomerId = user.CustomerId, ParentNavigationId = page.ParentNavigationId,
                IsRoot = string.IsNullOrEmpty(page.ParentNavigationId), IsSubMenu = page.IsFolder,
                Order = Siblings(page.ParentNavigationId).Select(n => n.Order + 1).DefaultIfEmpty(0).Max(),
            };
            if (!page.IsFolder)
            {
                // A widget, report or dashboard page is a page content naming its viewer, as the seeded pages are.
                var type = page.PageType is PageType.Widget or PageType.Report or PageType.Dashboard ? ContentModelType.Page : page.PageType?.ToString() ?? ContentModelType.Url;
                entry.ContentId = Guid.NewGuid().ToString();
                store.Add(new ContentModel
                {
                    Id = entry.ContentId, Name = page.Name, Type = type,
                    Definition = JsonSerializer.SerializeToString(new Dictionary<string, object>
                    {
                        ["TypeName"] = type == ContentModelType.Page ? $"{typeof(WidgetViewer).Namespace}.{page.PageType}Viewer" : type,
                        ["Url"] = page.Url, ["Parameters"] = new Dictionary<string, string> { ["ReportId"] = page.ResourceId },
                    }),
                });
            }
            store.Add(entry);
        }
        entry.Name = page.Name;
        entry.Icon = page.Icon;
        if (entry.ContentId != null && store.Find(typeof(ContentModel), entry.ContentId) is ContentModel stored)
        {
            stored.Url = page.Url;
            return stored.Url;
        }
        return null;
    }

    /// <summary>
    /// Puts the entry in the place of the entry it replaces (under that one's parent), or last under
    /// the parent named; its new siblings are numbered again in order.
    /// </summary>
    private void Reorder(ReorderPageCommand reorder)
    {
        var entry = Entry(reorder.Id);
        var parentId = string.IsNullOrEmpty(reorder.ReplaceNavigationId) ? reorder.ParentNavigationId : Entry(reorder.ReplaceNavigationId).ParentNavigationId;
        if (!string.IsNullOrEmpty(parentId) && Below(entry).Any(n => n.Id == parentId))
            throw new ApiError(400, "InvalidMove", "An entry cannot be moved under itself.");
        var siblings = Siblings(parentId).Where(n => n.Id != entry.Id).ToList();
        var at = siblings.FindIndex(n => n.Id == reorder.ReplaceNavigationId);
        siblings.Insert(at < 0 ? siblings.Count : at, entry);
        entry.ParentNavigationId = string.IsNullOrEmpty(parentId) ? null : parentId;
        entry.IsRoot = entry.ParentNavigationId == null;
        for (var i = 0; i < siblings.Count; i++)
            siblings[i].Order = i;
    }
}
