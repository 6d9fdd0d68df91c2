/*
 * Blazor code-behind for one level of a navigation tree editor. It wraps each incoming
 * NavigationModel in a view model that carries per-row panel flags, fills in missing children and
 * linked content, and sends move, delete, create and update commands through Client. After a
 * change it reloads its own level: the roots when Parent is null, otherwise that parent's
 * children. It also signals AppState, and after adds and deletes it fetches the full tree to
 * refresh the affected item's children. When Items is reassigned, children already held for an id
 * are carried onto the new objects so loaded subtrees survive a reload.
 */
using FisSst.BlazorMaps;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Pages.Navigation;

public partial class NavigationSet
{
    /// <summary>
    /// Row view model; ServiceStack's ConvertTo copies the matching NavigationModel properties into
    /// a fresh instance, so all four panel flags start false.
    /// </summary>
    private class NavigationModelForView : NavigationModel
    {
        internal bool ShowAddContent { get; set; }
        internal bool ShowAddSubmenu { get; set; }
        internal bool ShowEdit { get; set; }
        internal bool ShowConfirmDelete { get; set; }
        /// <summary>
        /// True when the row has no add panel open and links no content, or whenever it already has
        /// children. Example: a row with a ContentId and no children gives false.
        /// </summary>
        internal bool CanAddContent => (!ShowAddContent && !ShowAddSubmenu && ContentId == null) || Children.Any();
        
        // Transient properties
        internal ContentModel Content { get; set; }
    }

    [Parameter]
    public NavigationModel Parent { get; set; }

    [Inject]
    private Velvobex.Portal.Blazor.Shared.Infrastructure.ApplicationStateContainer AppState { get; set; }

    [Parameter]
    public List<NavigationModel> Items
    {
        // Setter-only parameter. The children of the current items are snapshotted by id before
        // the list is replaced, so data fetched earlier is not lost when a reload hands back new
        // objects.
        set
        {
            // Store the Map the current stuff is at if we have any
            Dictionary<string, IEnumerable<NavigationModel>> subChildrenMap = null;
            if (ViewItems != null)
            {
                // Holds every id in the current subtree, not just this level's rows.
                subChildrenMap = GetChildrenMap();
            }

            var items = value.Select(v => v.ConvertTo<NavigationModelForView>()).ToList();

            // Apply the map
            if (subChildrenMap != null)
            {
                // Ids found in the map get their earlier children back; new ids keep whatever
                // children arrived with them.
                ApplyChildrenMap(items, subChildrenMap);
            }
            
            ViewItems = items;
            
            // We only want to update the Changes if we have initialized in the page
            if (HasInitialized)
            {
                // Before initialization, OnInitializedAsync does the first refresh itself, so
                // setter calls made earlier do not refresh twice.
                RefreshView();
            }
        }
    }

    private List<NavigationModelForView> ViewItems { get; set; }
    
    [Parameter]
    public int Level { get; set; }

    private bool ShowAdd { get; set; }

    private bool HasInitialized { get; set; }

    [Parameter]
    public List<ContentModel> AllContent { get; set; }

    private List<ContentModel> ContentOptions { get; set;  }
    private CreateContentNavigationCommand CreateContentArgs { get; set; }
    private CreateSubmenuNavigationCommand CreateSubmenuArgs { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // HasInitialized is set only after this completes, which keeps the Items setter from
        // starting its own refresh during startup.
        await RefreshView();
        
        HasInitialized = true;
    }

    private async Task HandleItemUp(NavigationModel item)
    {
        // Moving changes the order of this level, so the whole level is fetched again instead of
        // reordering locally.
        await Client.GetAsync(new MoveNavigationUpCommand { Id = item.Id });
        await ReloadView();
    }

    private async Task HandleItemDown(NavigationModel item)
    {
        await Client.GetAsync(new MoveNavigationDownCommand { Id = item.Id });
        await ReloadView();
    }

    private void HandleItemDelete(NavigationModelForView item)
    {
        ResetAddEdit();
        // ResetAddEdit has just cleared the flag, so this sets it to true and opens the
        // confirmation.
        item.ShowConfirmDelete = !item.ShowConfirmDelete;
    }

    private async Task HandleConfirmItemDelete(NavigationModelForView item)
    {
        ResetAddEdit();

        await Client.DeleteAsync(new DeleteNavigationCommand { Id = item.Id });
        // The deleted item's parent is refreshed from the full tree; for a root item the id is
        // null, and the whole tree replaces Items.
        await ReloadViewAndUpdateSubtree(item.ParentNavigationId);
    }

    private async Task HandleItemEdit(NavigationModelForView item)
    {
        ResetAddEdit();

        // The options depend on the item's id, so they are loaded before the edit panel opens.
        await LoadContentOptionsAsync(item);

        item.ShowEdit = true;
        
        StateHasChanged();
    }

    private async Task ReloadView()
    {
        // Reloads follow a change of the tree: the side menu shows it too.
        await AppState.ChangeMenu();
        if (Parent == null)
        {
            var response = await Client.GetAsync(new GetNavigationRoots());
            Items = response.Results;
        }
        else
        {
            var response = await Client.GetAsync(new GetNavigationChildren { Id = Parent.Id });
            // The parent's entry keeps the fresh list too, or its next render hands the old one back.
            Items = Parent.Children = response.Results;
        }
    }

    private async Task ReloadViewAndUpdateSubtree(string parentId)
    {
        await ReloadView();
        await UpdateSubtree(parentId);
    }
    
    private async Task RefreshView()
    {
        if (AllContent == null)
        {
            // Fetched once when the parent supplied no list; later refreshes reuse it.
            AllContent = (await Client.GetAsync(new GetContent())).Results;
        }
        
        if (ViewItems != null)
        {
            foreach (var item in ViewItems)
            {
                // Only rows without a children list query the server, so children restored by
                // ApplyChildrenMap are not fetched again.
                if (item.Children == null)
                {
                    var response = await Client.GetAsync(new GetNavigationChildren { Id = item.Id });
                    item.Children = response.Results;
                }
                
                if (item.ContentId != null)
                {
                    // Leaves Content null when the id is not in AllContent.
                    item.Content = AllContent.Where(v => v.Id == item.ContentId).FirstOrDefault();
                }
                else
                {
                    item.Content = null;
                }
            }
        }

        StateHasChanged();
    }

    private void ResetAddEdit()
    {
        // Clears panels only on this level's rows; nested levels keep their own state.
        foreach (var item in ViewItems)
        {
            item.ShowAddContent = false;
            item.ShowAddSubmenu = false;
            item.ShowEdit = false;
            item.ShowConfirmDelete = false;
        }

        CreateContentArgs = null;
        CreateSubmenuArgs = null;
    }

    private async Task LoadContentOptionsAsync(NavigationModelForView item)
    {
        var response = await Client.GetAsync(new GetAddContentOptions { ParentId = item.Id });
        ContentOptions = response.Results;
    }

    private async Task HandleShowAddContent(NavigationModelForView item)
    {
        ResetAddEdit();
        await LoadContentOptionsAsync(item);

        CreateContentArgs = new CreateContentNavigationCommand { Id = item.Id };
        if (ContentOptions.Any())
        {
            // Preselects the first option; with no options ContentId stays unset.
            CreateContentArgs.ContentId = ContentOptions.First().Id;
        }

        item.ShowAddContent = true;
        
        StateHasChanged();
    }

    private Task HandleShowAddSubmenu(NavigationModelForView item)
    {
        ResetAddEdit();
        
        CreateSubmenuArgs = new CreateSubmenuNavigationCommand { Id = item.Id };
        
        item.ShowAddSubmenu = true;
        
        StateHasChanged();
        
        // Nothing is awaited, but a Task is returned to keep the same shape as the other handlers.
        return Task.CompletedTask;
    }

    private int EditLevel
    {
        // One level deeper than this set, e.g. Level 0 gives 1.
        get { return Level + 1; }
    }

    private async Task HandleAddContent()
    {
        // The id is read first because ResetAddEdit in the finally block sets CreateContentArgs to
        // null.
        var changed = CreateContentArgs.Id;

        // The reset and the reload run even when the post throws; the exception still propagates
        // afterwards.
        try
        {
            await Client.PostAsync(CreateContentArgs);
        }
        finally
        {
            ResetAddEdit();
            await ReloadViewAndUpdateSubtree(changed);
        }
    }

    private async Task HandleAddSubmenu()
    {
        // Captured before ResetAddEdit clears CreateSubmenuArgs.
        var changed = CreateSubmenuArgs.Id;

        try
        {
            await Client.PostAsync(CreateSubmenuArgs);
        }
        finally
        {
            ResetAddEdit();
            await ReloadViewAndUpdateSubtree(changed);
        }
    }

    private async Task UpdateSubtree(string parentId)
    {
        // The whole tree is fetched even though only one item's children are replaced.
        var fullTree = (await Client.GetAsync(new GetNavigationFull())).Results;

        if (parentId != null)
        {
            var item = ViewItems.FindInTree(parentId);
            var changedItem = fullTree.FindInTree(parentId);
            
            // Both lookups must succeed; if the id is missing from either tree, the children shown
            // stay as they are.
            if (item != null && changedItem != null)
            {
                item.Children = changedItem.Children;    
            }
        }
        else
        {
            // Goes through the Items setter, so children held for known ids are merged back in.
            Items = fullTree;
        }
        StateHasChanged();
    }

    private async Task HandleContentSelectionChanged()
    {
        // update command name
        if (string.IsNullOrEmpty(CreateContentArgs.Name) && CreateContentArgs.ContentId != null)
        {
            var content = ContentOptions.Where(v => v.Id == CreateContentArgs.ContentId).First();
            CreateContentArgs.Name = content.Name;   
        }
    }

    private Dictionary<string, IEnumerable<NavigationModel>> GetChildrenMap()
    {
        var map = new Dictionary<string, IEnumerable<NavigationModel>>();

        foreach (var item in ViewItems)
        {
            WalkAndBuildChildrenMap(item, map);
        }

        return map;
    }

    private void WalkAndBuildChildrenMap(NavigationModel item, Dictionary<string, IEnumerable<NavigationModel>> map)
    {
        // A later duplicate id overwrites the earlier entry. Every Children list in the subtree is
        // expected to be non-null.
        map[item.Id] = item.Children;

        foreach (var child in item.Children)
        {
            WalkAndBuildChildrenMap(child, map);
        }
    }

    private void ApplyChildrenMap(IEnumerable<NavigationModel> items, Dictionary<string, IEnumerable<NavigationModel>> map)
    {
        foreach (var item in items)
        {
            WalkAndApplyChildrenMap(item, map);
        }
    }

    private void WalkAndApplyChildrenMap(NavigationModel item, Dictionary<string, IEnumerable<NavigationModel>> map)
    {
        if (map.ContainsKey(item.Id))
        {
            // ToList gives the item its own list rather than the stored sequence; the recursion
            // then descends into the restored children.
            item.Children = map[item.Id].ToList();
        }

        ApplyChildrenMap(item.Children, map);
    }

    private async Task HandleSaveChanges(NavigationModelForView item)
    {
        ResetAddEdit();

        // A linked ContentId marks a content entry; without one, the row is saved as a submenu
        // with only its name.
        if (item.ContentId != null)
        {
            await Client.PostAsync(new UpdateContentNavigationCommand
            {
                Id = item.Id,
                Name = item.Name,
                ContentId = item.ContentId
            });
        }
        else
        {
            await Client.PostAsync(new UpdateSubmenuNavigationCommand
            {
                Id = item.Id,
                Name = item.Name
            }); 
        }
        
        // Reloads this level and signals AppState so the renamed or relinked entry shows up there
        // too.
        ReloadView();
    }

    private void HandleCancelEdit(NavigationModelForView item)
    {
        // Sends nothing to the server; it only closes every panel on this level and drops any
        // pending create command.
        ResetAddEdit();
    }
}
