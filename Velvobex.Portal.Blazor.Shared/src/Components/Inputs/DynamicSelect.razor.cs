using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Velvobex.Portal.ServiceModel.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs
{
    public partial class DynamicSelect<TValue> : ComponentBase
    {
        /// <summary>
        /// The Add New Button is shown
        /// </summary>
        [Parameter]
        public bool ShowAdd { get; set; }

        /// <summary>
        /// The Edit Button is shown in the select
        /// </summary>
        [Parameter]
        public bool ShowEdit { get; set; }

        /// <summary>
        /// Będzie można wybrać wiele składników
        /// </summary>
        [Parameter]
        public bool MultiSelect { get; set; }

        /// <summary>
        /// Single Selected Item
        /// </summary>
        [Parameter]
        public TValue SelectedItem { get; set; }

        /// <summary>
        /// Selected Items - multiselect only
        /// </summary>
        [Parameter]
        public List<TValue> SelectedItems { get; set; } = new List<TValue>();

        /// <summary>
        /// Render Item
        /// </summary>
        [Parameter]
        public RenderFragment<TValue> Item { get; set; }

        /// <summary>
        /// Listing all individual items to display in list
        /// </summary>
        [Parameter]
        public IEnumerable<TValue> Items { get; set; }

        /// <summary>
        /// The border colour class suffix applied to the component's selection element
        /// </summary>
        [Parameter]
        public string BorderColour { get; set; }

        /// <summary>
        /// The display name expression used to read the text to show for each item in the generated list
        /// </summary>
        [Parameter]
        public Func<TValue, string> DisplayName { get; set; }

        /// <summary>
        /// The function used to filter items using the search text entered into the search box
        /// </summary>
        [Parameter]
        public Func<TValue, string, bool> SearchFilter { get; set; }

        /// <summary>
        /// A function that allows a value to be matched to a list item
        /// </summary>
        [Parameter]
        public Func<TValue, TValue, bool> IsInstance { get; set; }

        /// <summary>
        /// The placeholder to show when the component has no value and is rendering initially
        /// </summary>
        [Parameter]
        public string DefaultText { get; set; }

        /// <summary>
        /// Icon to show in combo box
        /// </summary>
        [Parameter]
        public string Icon { get; set; }

        /// <summary>
        /// The event callback that is invoked when the selected item changes
        /// </summary>
        [Parameter]
        public EventCallback<TValue> OnSelectedItemChanged { get; set; }

        /// <summary>
        /// The event callback that is invoked when the selected item changes
        /// </summary>
        [Parameter]
        public EventCallback<List<TValue>> OnSelectedItemsChanged { get; set; }

        /// <summary>
        /// The event callback that is invoked when the Add New Button is clicked
        /// </summary>
        [Parameter]
        public EventCallback<string> OnAddClicked { get; set; }


        /// <summary>
        /// The event callback that is invoked when the Edit Button is clicked
        /// </summary>
        [Parameter]
        public EventCallback<TValue> OnEditClicked { get; set; }

        /// <summary>
        /// The form field name to bind to within the EditContext.
        /// </summary>
        [Parameter]
        public string FieldName { get; set; }

        /// <summary>
        /// The cascaded parameter in which the generated component's parent is to provide the EditContext
        /// </summary>
        [CascadingParameter]
        private EditContext CascadedEditContext { get; set; }

        /// <summary>
        /// The actual edit context, taken from the cascaded parameter
        /// </summary>
        protected EditContext EditContext { get; set; }

        /// <summary>
        /// names of the selected items (if select is multiple)
        /// </summary>
        private string SelectedItemsNames { get; set; }

        protected override void OnParametersSet()
        {
            if (MultiSelect)
            {
                // DisplayName must be set and SelectedItems must not be null when MultiSelect is
                // on.
                SelectedItemsNames = string.Join(", ", SelectedItems.Select(i => DisplayName(i)));
            }

            if (SelectedItem is not null && Items is not null && IsInstance is not null)
            {
                // The selection is swapped for the matching instance from Items. If nothing
                // matches, FirstOrDefault gives default, which clears the selection.
                var match = Items.FirstOrDefault(i => IsInstance(i, SelectedItem));
                if (!ReferenceEquals(match, SelectedItem))
                    SelectedItem = match;
            }
        }

        private async Task OnSelectClick(Microsoft.AspNetCore.Components.Web.MouseEventArgs e)
        {
            // Clicks are ignored while a close is still settling.
            if (!_closeFinished)
                return;

            // A click while the list is open closes it instead of opening a second one.
            if (_select2Results != null)
            {
                await ToggleDropDown();
                return;
            }

            // The select's size is measured so the dropdown can be drawn with the same height and
            // width.
            var clientBounds = await RootComponentService.GetBounds(_select2);

            _select2Results = await RootComponentService.AddComponent(typeof(DynamicSelectItems<TValue>),
                new
                {
                    Select = this,
                    Select2 = _select2,
                    clientBounds.Height,
                    clientBounds.Width,
                    Item,
                    Items,
                    SelectedItem,
                    OnLostFocus = EventCallback.Factory.Create(this, () => OnLostFocus()),
                    OnSelectedItemChanged = EventCallback.Factory.Create<TValue>(this, InternalOnSelectedItemChanged),
                    OnAddClicked = EventCallback.Factory.Create<string>(this, InternalOnAddClicked),
                    SearchFilter,
                    MultiSelect,
                    ShowAdd
                });
            // Re-render so the container picks up the open class now that _select2Results is set.
            await InvokeAsync(StateHasChanged);
        }

        private async void InternalOnAddClicked(string searchText)
        {
            await OnAddClicked.InvokeAsync(searchText);
        }

        private async void InternalOnEditClicked(TValue item)
        {
            await OnEditClicked.InvokeAsync(item);
        }

        private async void InternalOnSelectedItemChanged(TValue model)
        {
            if (MultiSelect)
            {
                // IsInstance must be set for multi-select. Toggling removes every match or inserts
                // at the front: with [A, B], toggling C gives [C, A, B] and then toggling A gives
                // [C, B].
                if (SelectedItems.Any(m => IsInstance(m, model)))
                    SelectedItems.RemoveAll(m => IsInstance(m, model));
                else
                    SelectedItems.Insert(0, model);

                SelectedItemsNames = string.Join(", ", SelectedItems.Select(i => DisplayName(i)));
                // The list stays open after a multi-select toggle, and the EditContext
                // notification below is reached only in single-select mode.
                return;
            }
            else
            {
                // The selection is stored before closing, and the list is closed before the parent
                // is told of the change.
                SelectedItem = model;
                await ToggleDropDown();
                await OnSelectedItemChanged.InvokeAsync(model);
            }

            if (EditContext != null)
            {
                // FieldName must name a field on EditContext.Model for validation to pick up the
                // change.
                var fieldIdentifier = new FieldIdentifier(EditContext.Model, FieldName);
                EditContext.NotifyFieldChanged(fieldIdentifier);
            }
        }

        private async void OnLostFocus()
        {
            await ToggleDropDown();
        }

        private async Task ToggleDropDown()
        {
            if (_select2Results != null)
            {
                // Set before any await so clicks arriving during the removal are ignored.
                _closeFinished = false;
                if (MultiSelect)
                {
                    // In multi-select mode the selection is reported only here, when the list
                    // closes, not on each toggle.
                    await OnSelectedItemsChanged.InvokeAsync(this.SelectedItems);
                }
                await RootComponentService.RemoveComponent(_select2Results);
                // Null marks the list as closed; the open CSS class and OnSelectClick both depend
                // on it.
                _select2Results = null;

                // _closeFinished returns to true only 100 ms after the list is removed, so a click
                // on the select that arrives while it is closing (for example the click that
                // caused the lost focus) does not reopen it at once.
                await Task.Run(async () =>
                {
                    await Task.Delay(100);
                    _closeFinished = true;
                });
            }
        }

        private bool _closeFinished = true;

        public override Task SetParametersAsync(ParameterView parameters)
        {
            parameters.SetParameterProperties(this);
            // Only the first cascaded EditContext is kept; a different one cascaded later is
            // ignored.
            if (EditContext == null)
                EditContext = CascadedEditContext;

            // Properties are assigned above, so the base receives an empty view; this still runs
            // the OnParametersSet lifecycle without assigning the parameters a second time.
            return base.SetParametersAsync(ParameterView.Empty);
        }

        [Inject] private JsonHttpClient Client { get; set; }
        [Inject] private RootComponent.Services.IRootComponentService RootComponentService { get; set; }

        private ElementReference _select2;
        private RenderFragment _select2Results;
    }
}
