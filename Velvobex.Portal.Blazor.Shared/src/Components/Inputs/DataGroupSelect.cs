/*
 * Renders a searchable drop-down of data groups fetched through the inherited Client and reports
 * the chosen group through ValueChanged. On the first parameter set it loads the list, puts a
 * placeholder entry in front of it, and selects the group named by Id or else that placeholder.
 * Each render matches the current selection against the loaded list by Id. Each new choice reloads
 * the list before ValueChanged is raised.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs;

public class DataGroupSelect : VelvobexComponentBase
{
    [Parameter] public EventCallback<DataGroupModel> ValueChanged { get; set; }
    [Parameter] public string Id { get; set; }

    private QueryList<DataGroupModel> dataGroupList;
    private DataGroupModel dataGroupModel;

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        {
                __builder.AddContent(0, this.ModelListModalLink<DataGroupsModel>(@T["DataGroupLabel|Data Group"] + ":") );
                if ((object) this.dataGroupList != null)
            {
                    // Matching by Id is needed because the item from GetDataGroupById, or one from
                    // an earlier load, is a different object from those in the freshly loaded
                    // Results. If nothing matches, the selection becomes null.
                    this.dataGroupModel = this.dataGroupList.Results.FirstOrDefault<DataGroupModel>((Func<DataGroupModel, bool>) (c => c.Id == this.dataGroupModel?.Id));
                    __builder.OpenComponent<DynamicSelect<DataGroupModel>>(1);
                    __builder.AddAttribute(2, "FieldName", "DataGroupId");
                    __builder.AddAttribute(3, "SelectedItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataGroupModel>(this.dataGroupModel));
                    __builder.AddAttribute(4, "Items", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IEnumerable<DataGroupModel>>((IEnumerable<DataGroupModel>) this.dataGroupList.Results));
                    __builder.AddAttribute(5, "OnSelectedItemChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<DataGroupModel>>(EventCallback.Factory.Create<DataGroupModel>((object) this, (Func<DataGroupModel, Task>) (dg => this.OnSelectDataGroup(dg)))));
                    // Case-insensitive substring match: with search "fin", a group named "Finance"
                    // passes because "FINANCE" contains "FIN". A group with a null or blank name
                    // never matches.
                    __builder.AddAttribute(6, "SearchFilter", (Func<DataGroupModel, string, bool>) ((dg, search) => !string.IsNullOrWhiteSpace(dg.Name) && dg.Name.ToUpper().Contains(search.ToUpper())));
                    __builder.AddAttribute(7, "Item", (RenderFragment<DataGroupModel>) (n => __builder2 =>
                    {
                        __builder2.AddContent(8, n?.Name);
                    }));
                    __builder.CloseComponent();
                }
            }
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Loading runs only while the base reports the first render, so later parameter changes,
        // including a new Id, neither reload the list nor change the selection.
        if (isFirstRender)
        {
            await LoadDataGroups();
            if (!String.IsNullOrEmpty(Id))
            {
                QuerySingleton<DataGroupModel> response = await this.Client.GetAsync(new GetDataGroupById() { DataGroupId = Id });
                this.dataGroupModel = response.Item;
            }
            // This fallback covers both no Id and a lookup that returned no item. Results[0] is
            // the placeholder inserted by LoadDataGroups.
            if (this.dataGroupModel is null)
            {
                this.dataGroupModel = this.dataGroupList.Results[0];
            }
        }
    }
    private async Task OnSelectDataGroup(DataGroupModel dataGroup)
    {
        this.dataGroupModel = dataGroup;
        // The reload replaces the list with new instances and a fresh placeholder. The next render
        // matches the chosen group by Id again.
        await LoadDataGroups();
        await this.ValueChanged.InvokeAsync(this.dataGroupModel);
    }

    private async Task LoadDataGroups()
    {
        this.dataGroupList = await this.Client.GetAsync<QueryList<DataGroupModel>>(new GetDataGroups());
        // The unsaved placeholder at index 0 ensures the list has at least one entry, so the
        // default selection can always fall back to Results[0].
        this.dataGroupList.Results.Insert(0, new DataGroupModel()
        { Name = @T["SelectDataGroupLabel|Select Data Group"] });
    }
}
