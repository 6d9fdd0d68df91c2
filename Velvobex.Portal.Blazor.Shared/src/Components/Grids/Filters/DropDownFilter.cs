/*
 * Implements a dropdown filter for a query grid whose options come from a server query. Filters
 * can be chained, so a nested filter's options depend on its parent's selection. Selections live
 * in the grid's filter context under the key Name plus "IdIn", not in this component. Loading
 * calls OnGetRequest with the parent's selected ids, fetches the list, drops ids no longer
 * offered, then refreshes registered children, so a selection here reloads each child before the
 * grid is queried.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using ServiceStack;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids.Filters;

public class DropDownFilter<TModel, TGridModel> : VelvobexComponentBase, IDropDownFilter
{
    [Parameter] public string? Name { get; set; }
    [Parameter] public IStringLocalizer? T { get; set; }
    [Parameter, EditorRequired] public QueryGrid<TGridModel>? QueryGrid { get; set; }
    [Parameter] public Func<TModel, string>? GetId { get; set; }
    [Parameter] public Func<TModel, string>? GetName { get; set; }
    
    [Parameter] public Action<List<string>, TModel>? OnSelect { get; set; }
    [Parameter] public Func<List<string>, IQuery<QueryList<TModel>>>? OnGetRequest { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter] public string? ButtonStyle { get; set; }
    [Parameter] public string? DropdownMenuStyle { get; set; }
    [CascadingParameter] public IDropDownFilter? Parent { get; set; }
    
    /// <summary>
    /// Options from the last load; it starts empty, which hides the menu.
    /// </summary>
    private QueryList<TModel> _models = new();
    /// <summary>
    /// Nested filters registered through AddChild, kept in registration order.
    /// </summary>
    private readonly List<IDropDownFilter> _children = new();
    /// <summary>
    /// Cached ids of loaded options that are toggled in the filter context; drives the button's
    /// active class.
    /// </summary>
    private List<string> _selectedIds = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none ml-2");
        // Only the empty wrapper is rendered until a load returns at least one option.
        if (!_models.Results.IsNullOrEmpty())
        {
            builder.OpenComponent<FilterButtonDropdownMenu>(2);
            builder.AddAttribute(3, "Colour", "primary");
            builder.AddAttribute(4, "Title", (string)T[$"{Name}FilterButtonLabel|{Name.Humanize().ToTitleCase()}"]);
            builder.AddAttribute(5, "KeepOpen", true);
            builder.AddAttribute(6, "Style", ButtonStyle);
            builder.AddAttribute(7, "Class", _selectedIds.Count > 0 ? "active" : "");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(menuBuilder =>
            {
                menuBuilder.OpenComponent<FilterButtonDropdownItems<TModel>>(9);
                // Options are deduplicated by IdUtils.GetId before they are listed.
                menuBuilder.AddAttribute(10, "Items", Enumerable.DistinctBy(_models.Results, m => IdUtils.GetId(m)));
                // Case-insensitive substring match made by upper-casing both sides; an option with
                // a blank name never matches a search.
                menuBuilder.AddAttribute(11, "SearchFilter", new Func<TModel, string, bool>((m, search) =>
                    !string.IsNullOrWhiteSpace(GetName(m)) && GetName(m).ToUpper().Contains(search.ToUpper())));
                menuBuilder.AddAttribute(12, "CustomStyle", DropdownMenuStyle ?? "min-width:220px");
                menuBuilder.AddAttribute(13, "Item", (RenderFragment<TModel>)(m => itemBuilder =>
                {
                    itemBuilder.OpenComponent<FilterButton>(14);
                    itemBuilder.AddAttribute(15, "Class", "mr-2 py-0 text-left");
                    itemBuilder.AddAttribute(16, "Colour", "primary");
                    // Marks the option active when its id is toggled in the grid's filter context.
                    itemBuilder.AddAttribute(17, "CustomClass", QueryGrid.FilterContext[$"{Name}IdIn"].HasToggleFilter(GetId(m)) ? "active" : "");
                    itemBuilder.AddAttribute(18, "OnClick", EventCallback.Factory.Create(this, () => OnModelFilterSelected(m)));
                    itemBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(20, GetName(m))));
                    itemBuilder.CloseComponent();
                }));
                menuBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        
        if (ChildContent != null)
        {
            // Cascades this instance so that filters nested in ChildContent receive it as their
            // Parent.
            builder.OpenComponent<CascadingValue<DropDownFilter<TModel, TGridModel>>>(21);
            builder.AddAttribute(22, "Value", this);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(childBuilder => childBuilder.AddContent(24, ChildContent)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Compares incoming values with the current ones by reference, before the base call assigns
    /// them. Changed properties are set here so the load sees the new values, and a new delegate
    /// instance counts as a change. The load is started without being awaited, and the selected ids
    /// are recomputed on every parameter set.
    /// </summary>
    public override async Task SetParametersAsync(ParameterView parameters)
    {
        var loadFilter = false;
        foreach (var parameter in parameters)
        {
            if (parameter.Name == nameof(OnGetRequest) && parameter.Value != OnGetRequest)
            {
                OnGetRequest = (Func<List<string>, IQuery<QueryList<TModel>>>?)parameter.Value;
                loadFilter = true;
                
                continue;
            }
            
            if (parameter.Name == nameof(Parent) && parameter.Value != Parent)
            {
                Parent = (IDropDownFilter?)parameter.Value;
                loadFilter = true;
                
                continue;
            }
            if (parameter.Name == nameof(QueryGrid) && parameter.Value != QueryGrid)
            {
                QueryGrid = (QueryGrid<TGridModel>?)parameter.Value;
                loadFilter = true;
                
                continue;
            }
            if (parameter.Name == nameof(GetId) && parameter.Value != GetId)
            {
                GetId = (Func<TModel, string>?)parameter.Value;
                loadFilter = true;
                
                continue;
            }
        }
        if (QueryGrid != null)
        {
            _selectedIds = GetSelectedIds();
        }
        else
        {
            _selectedIds = new List<string>();
        }

        if (loadFilter)
        {
            _ = LoadList();
        }
        
        await base.SetParametersAsync(parameters);
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        
        // Runs on every parameter set; AddChild ignores an already registered child, so each child
        // is registered once.
        if (Parent != null)
        {
            Parent.AddChild(this);
        }
    }

    private async Task LoadList()
    {
        // The parent's current selection scopes the request; a top-level filter passes an empty
        // list.
        var request = OnGetRequest(Parent == null ? new List<string>() : Parent.GetSelectedIds());

        // A null request yields an empty list, which hides this filter's menu.
        if (request == null)
        {
            _models = new QueryList<TModel>();
        }
        else
        {
            _models = await Client.GetAsync<QueryList<TModel>>((object)request, (NameValueCollection?)null);    
        }
        
        RemoveDuplicateFilters();

        await RefreshChildren();
        
        StateHasChanged();
    }

    private async Task RefreshChildren()
    {
        foreach (var child in _children)
        {
            await child.Refresh();
        }
    }

    /// <summary>
    /// Called by a parent after its selection changes; children are refreshed inside LoadList and
    /// then again here.
    /// </summary>
    public async Task Refresh()
    {
        await LoadList();
        await RefreshChildren();
    }

    /// <summary>
    /// Removes toggled ids that the freshly loaded options no longer contain. For example, if a
    /// change in the parent's selection drops option 7 from this list, id 7 is removed from the
    /// filter context.
    /// </summary>
    private void RemoveDuplicateFilters()
    {
        var context = QueryGrid.FilterContext[$"{Name}IdIn"];
        
        var validFilters = _models.Results.Select(r => GetId(r)).ToList();
            
        var removeFilters = context.Filters.Except(validFilters).ToList();

        foreach (var filter in removeFilters)
        {
            context.Filters.Remove(filter);
        }
    }

    /// <summary>
    /// Runs in this order: toggle, recompute the cached ids, reload children, refresh the grid,
    /// then pass the new ids and the clicked model to OnSelect.
    /// </summary>
    private async void OnModelFilterSelected(TModel model)
    {
        await QueryGrid.FilterContext[$"{Name}IdIn"].ToggleFilter(GetId(model), false);

        _selectedIds = GetSelectedIds();

        await RefreshChildren();

        // The grid is queried only once the children have dropped ids they no longer offer.
        await QueryGrid.FilterContext.Refresh();
        
        if (OnSelect != null)
        {
            OnSelect(_selectedIds, model);
        }
    }

    /// <summary>
    /// Returns only ids of loaded options that are toggled, in option order. Ids toggled in the
    /// context but absent from the list are left out, and duplicated options give repeated ids.
    /// </summary>
    public List<string> GetSelectedIds()
    {
        var context = QueryGrid.FilterContext[$"{Name}IdIn"];

        return _models.Results.Where(m => context.HasToggleFilter(GetId(m))).Select(m => GetId(m)).ToList();
    }

    public void AddChild(IDropDownFilter child)
    {
        if (_children.Contains(child))
            return;
        
        _children.Add(child);
    }
}
