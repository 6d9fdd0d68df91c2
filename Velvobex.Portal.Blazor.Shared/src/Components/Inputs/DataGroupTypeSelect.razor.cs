/*
 * Renders a data group type picker: a localized modal link, then a searchable dropdown filled from
 * a server query whose first entry is a localized "select" placeholder. On the first parameter
 * pass the list is loaded and the initial choice comes from the Id parameter or falls back to the
 * placeholder. Each render swaps the current choice for the matching list entry by Id. A user pick
 * reloads the list and then raises ValueChanged.
 */
using Velvobex.Portal.ServiceModel.Domain.DataGroup;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.ServiceModel.Objects;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
namespace Velvobex.Portal.Blazor.Shared.Components.Inputs
{
    public class DataGroupTypeSelect : VelvobexComponentBase
    {

        /// <summary>
        /// Null until the first load finishes; while null, only the modal link renders.
        /// </summary>
        private QueryList<DataGroupTypeModel> dataGroupTypeList;
        private DataGroupTypeModel dataGroupTypeModel;

		protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
			__builder.AddContent(0, this.ModelListModalLink<DataGroupTypeModel>((string)((Microsoft.Extensions.Localization.IStringLocalizer)T)["DataGroupTypeLabel|Data Group Type:"]));
			if ((object)dataGroupTypeList != null)
			{
				// Replaces the chosen model with the list entry that has the same Id, so
				// SelectedItem is an object from Items.
				dataGroupTypeModel = System.Linq.Enumerable.FirstOrDefault<DataGroupTypeModel>((System.Collections.Generic.IEnumerable<DataGroupTypeModel>)dataGroupTypeList.Results, new System.Func<DataGroupTypeModel, bool>((DataGroupTypeModel c) =>
			 {
				 return ((Velvobex.Portal.ServiceModel.Objects.IdSource<string>)c).Id == ((Velvobex.Portal.ServiceModel.Objects.IdSource<string>)dataGroupTypeModel)?.Id;
			 }));
				__builder.OpenComponent<DynamicSelect<DataGroupTypeModel>>(1);
				__builder.AddAttribute(2, "FieldName", (object)"DataGroupItemTypeId");
				__builder.AddAttribute(3, "SearchFilter", (object)new System.Func<DataGroupTypeModel, string, bool>((DataGroupTypeModel i, string t) =>
			{
				// Case-insensitive match through upper-casing both strings, e.g. name "Sales" and
				// term "al" give "SALES" containing "AL", so true; a null or blank name never
				// matches.
				return !string.IsNullOrWhiteSpace(i.Name) ? i.Name.ToUpper().Contains(t.ToUpper()) : false;
			}));
				__builder.AddAttribute(4, "SelectedItem", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<DataGroupTypeModel>(dataGroupTypeModel));
				__builder.AddAttribute(5, "Items", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<DataGroupTypeModel>>((System.Collections.Generic.IEnumerable<DataGroupTypeModel>)dataGroupTypeList.Results));
				__builder.AddAttribute(6, "OnSelectedItemChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<DataGroupTypeModel>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DataGroupTypeModel>((object)this, new System.Func<DataGroupTypeModel, System.Threading.Tasks.Task>(OnSelectDataGroupType))));
				__builder.AddAttribute(7, "Item", (System.MulticastDelegate)new Microsoft.AspNetCore.Components.RenderFragment<DataGroupTypeModel>((DataGroupTypeModel n) => (Microsoft.AspNetCore.Components.RenderFragment)delegate (Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2)
			   {
				   __builder2.AddContent(8, n?.Name);
			   }));
				__builder.CloseComponent();
			}
		}

        [Parameter]
        public EventCallback<DataGroupTypeModel> ValueChanged { get; set; }

        [Parameter]
        public string Id { get; set; }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // isFirstRender comes from the base class, so the load, the Id lookup and the fallback
            // run only while it is true, not on every parameter change.
            if (isFirstRender)
            {
                await PopulateDataGroupTypesList();

                if (!string.IsNullOrEmpty(Id))
                {
                    var response = await Client.GetAsync<QuerySingleton<DataGroupTypeModel>>(new GetDataGroupTypeById { DataGroupTypeId = Id });
                    dataGroupTypeModel = response.Item;
                }

                // Also taken when the lookup by Id returns no item.
                if (dataGroupTypeModel == null)
                {
                    // Index 0 is the placeholder inserted by PopulateDataGroupTypesList, so this
                    // default selects "Select Data Group Type".
                    dataGroupTypeModel = dataGroupTypeList.Results[0];
                }
            }
        }

        private async Task OnSelectDataGroupType(DataGroupTypeModel dataGroupType)
        {
            dataGroupTypeModel = dataGroupType;
            // Reloads the list before notifying the parent, so the next render searches a fresh
            // list that starts with a new placeholder.
            await PopulateDataGroupTypesList();
            await ValueChanged.InvokeAsync(dataGroupTypeModel);
        }

        private async Task PopulateDataGroupTypesList()
        {
            dataGroupTypeList = await Client.GetAsync<QueryList<DataGroupTypeModel>>(new GetDataGroupTypes());
            // Putting the placeholder at index 0 means Results holds at least one entry after any
            // load, even when the query returns none, which the Results[0] fallback relies on.
            dataGroupTypeList.Results.Insert(0, new DataGroupTypeModel
            {
                Name = T["SelectDataGroupTypeLabel|Select Data Group Type"].Value
            });
        }

    }


}
