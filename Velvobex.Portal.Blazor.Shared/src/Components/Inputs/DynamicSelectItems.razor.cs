/*
 * Renders a select2-styled dropdown panel with a search box, an optional Add button and a list of
 * items, each drawn through the Item template. Typing stores the text, filters the list through
 * SearchFilter and shows the Add button only when no item matches; Add passes the typed text to
 * OnAddClicked. A mousedown on an item updates the selection and raises OnSelectedItemChanged.
 * After the first render the panel scrolls the selected item into view. It then registers its
 * elements with RootComponentService for blur tracking, through a DotNetObjectReference that lets
 * script call OnBlur, and sets focus. OnBlur raises OnLostFocus once focus has left the panel's
 * elements.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs
{
    /// <summary>
    /// Items are used as dictionary keys for their element references, so TValue's equality and
    /// hash code decide which entry an item maps to, and equal items share one entry.
    /// </summary>
    public class DynamicSelectItems<TValue> : ComponentBase
    {
        /// <summary>
        /// Outer span of the panel, handed to RootComponentService.Track on first render.
        /// </summary>
        private ElementReference _container;
        /// <summary>
        /// Search input; it is always rendered, even when hidden, so this reference exists whenever
        /// SearchFilter is set.
        /// </summary>
        private ElementReference _search;
        /// <summary>
        /// Captured only while the Add button is rendered; read only when _showAddButton is true.
        /// </summary>
        private ElementReference _addButton;
        /// <summary>
        /// Results list that receives focus, scrolling and the first blur registration.
        /// </summary>
        private ElementReference _root;
        /// <summary>
        /// Null until the first input event; used by the filter, by OnInput's match test and as the
        /// value passed to OnAddClicked.
        /// </summary>
        private string _searchText;
        private bool _showAddButton;
        /// <summary>
        /// Created once on first render and passed to every OnBlur registration, so script can call
        /// back into this instance.
        /// </summary>
        private DotNetObjectReference<DynamicSelectItems<TValue>> _this;

        /// <summary>
        /// Sequence numbers are fixed per source position so Blazor can diff the repeated item
        /// elements across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "span");
            __builder.AddAttribute(1, "class", "select2-container select2-container--default select2-container--open");
            __builder.AddAttribute(2, "style", "position: absolute;");
            __builder.AddElementReferenceCapture(3, value => _container = value);
            __builder.OpenElement(4, "span");
            __builder.AddAttribute(5, "class", "select2-dropdown select2-dropdown--below");
            __builder.AddAttribute(6, "dir", "ltr");
            __builder.OpenElement(7, "span");
            // Without a SearchFilter the search area is only hidden by class, not removed.
            __builder.AddAttribute(8, "class", "select2-search select2-search--dropdown " + (SearchFilter != null ? "" : "select2-search--hide"));
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "input-group");
            __builder.OpenElement(11, "input");
            __builder.AddAttribute(12, "class", "form-control border-right-0");
            __builder.AddAttribute(13, "type", "search");
            __builder.AddAttribute(14, "autocomplete", "off");
            __builder.AddAttribute(15, "autocorrect", "off");
            __builder.AddAttribute(16, "autocapitalize", "none");
            __builder.AddAttribute(17, "spellcheck", "false");
            __builder.AddAttribute(18, "role", "searchbox");
            __builder.AddAttribute(19, "aria-autocomplete", "list");
            __builder.AddAttribute(20, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
            __builder.AddElementReferenceCapture(21, value => _search = value);
            __builder.CloseElement();
            // Rendered only after OnInput has found no match for non-blank text, which
            // OnAfterRenderAsync relies on when it registers the button's blur.
            if (_showAddButton)
            {
                __builder.OpenElement(22, "span");
                __builder.AddAttribute(23, "class", "input-group-append");
                __builder.OpenElement(24, "button");
                __builder.AddAttribute(25, "class", "btn bg-primary");
                __builder.AddAttribute(26, "type", "button");
                __builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAdd));
                // Stopping propagation keeps the click from reaching handlers on ancestor
                // elements.
                __builder.AddEventStopPropagationAttribute(28, "onclick", true);
                __builder.AddEventPreventDefaultAttribute(29, "onclick", true);
                __builder.AddElementReferenceCapture(30, value => _addButton = value);
                __builder.AddContent(31, "Add");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(32, "\r\n        ");
            __builder.OpenElement(33, "span");
            __builder.AddAttribute(34, "class", "select2-results");
            __builder.OpenElement(35, "ul");
            __builder.AddAttribute(36, "tabindex", "0");
            __builder.AddAttribute(37, "class", "select2-results__options");
            __builder.AddAttribute(38, "role", "listbox");
            __builder.AddAttribute(39, "aria-expanded", "true");
            __builder.AddAttribute(40, "aria-hidden", "false");
            __builder.AddElementReferenceCapture(41, value => _root = value);
            __builder.OpenElement(42, "li");
            __builder.AddAttribute(43, "class", "select2-results__option");
            __builder.AddAttribute(44, "role", "group");
            // With null Items the group element is rendered empty.
            if (Items != null)
            {
                __builder.OpenElement(45, "ul");
                __builder.AddAttribute(46, "class", "select2-results__options select2-results__options--nested");
                foreach (var item in Items)
                {
                    // Items are skipped only when a filter exists and the text is non-blank; for
                    // example, text of only spaces shows every item.
                    if (SearchFilter != null && !string.IsNullOrWhiteSpace(_searchText) && !SearchFilter.Invoke(item, _searchText))
                        continue;

                    // Three ways of marking aria-selected: multi-select checks the parent's
                    // SelectedItems through IsInstance, single-select without IsInstance compares
                    // references, and otherwise IsInstance compares against SelectedItem.
                    if (MultiSelect)
                    {
                        // When the parent has selected items, this requires Select.IsInstance to
                        // be set.
                        var selected = Select != null && Select.SelectedItems != null && Select.SelectedItems.Any(x => Select.IsInstance.Invoke(x, item));
                        __builder.OpenElement(47, "li");
                        __builder.AddAttribute(48, "class", "select2-results__option");
                        __builder.AddAttribute(49, "aria-selected", selected ? "true" : "false");
                        __builder.AddAttribute(50, "role", "option");
                        // Mousedown fires before the focused list blurs, so the selection is
                        // handled before OnBlur can raise OnLostFocus.
                        __builder.AddAttribute(51, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick(item)));
                        // Hover highlighting runs as inline jQuery, so it causes no Blazor event
                        // or re-render.
                        __builder.AddAttribute(52, "onmouseover", "$(this).addClass('select2-results__option--highlighted')");
                        __builder.AddAttribute(53, "onmouseout", "$(this).removeClass('select2-results__option--highlighted')");
                        // Only items that pass the filter get a reference; entries from earlier
                        // renders stay in the cache.
                        __builder.AddElementReferenceCapture(54, value => elementReferenceCache[item] = value);
                        __builder.AddContent(55, Item(item));
                        __builder.CloseElement();
                    }
                    else if (Select != null && Select.IsInstance == null)
                    {
                        __builder.OpenElement(56, "li");
                        __builder.AddAttribute(57, "class", "select2-results__option");
                        __builder.AddAttribute(58, "aria-selected", (object)SelectedItem == (object)item ? "true" : "false");
                        __builder.AddAttribute(59, "role", "option");
                        __builder.AddAttribute(60, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick(item)));
                        __builder.AddAttribute(61, "onmouseover", "$(this).addClass('select2-results__option--highlighted')");
                        __builder.AddAttribute(62, "onmouseout", "$(this).removeClass('select2-results__option--highlighted')");
                        __builder.AddElementReferenceCapture(63, value => elementReferenceCache[item] = value);
                        __builder.AddContent(64, Item(item));
                        __builder.CloseElement();
                    }
                    else
                    {
                        // Also reached when Select is null; then selected is false and IsInstance
                        // is not called.
                        var selected = Select != null && SelectedItem != null && Select.IsInstance.Invoke(SelectedItem, item);
                        __builder.OpenElement(65, "li");
                        __builder.AddAttribute(66, "class", "select2-results__option");
                        __builder.AddAttribute(67, "aria-selected", selected ? "true" : "false");
                        __builder.AddAttribute(68, "role", "option");
                        __builder.AddAttribute(69, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick(item)));
                        __builder.AddAttribute(70, "onmouseover", "$(this).addClass('select2-results__option--highlighted')");
                        __builder.AddAttribute(71, "onmouseout", "$(this).removeClass('select2-results__option--highlighted')");
                        __builder.AddElementReferenceCapture(72, value => elementReferenceCache[item] = value);
                        __builder.AddContent(73, Item(item));
                        __builder.CloseElement();
                    }
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        /// <summary>
        /// Scrolling, blur registration, tracking and focus run once; the Add button's blur is
        /// registered on each render while it is shown.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {

                // The selected item is found only if it was rendered, which holds on first render
                // because no search text exists yet.
                if (this.SelectedItem != null && elementReferenceCache.TryGetValue(this.SelectedItem, out var reference))
                {
                    var bounds = await this.RootComponentService.GetBounds(reference);
                    var parent = await this.RootComponentService.GetBounds(_root);
                    // Centres the item in the list; for example, item Y 500, list Top 100 and
                    // Height 200 give a scroll of 500 - 100 - 100 = 300.
                    await this.RootComponentService.Scroll(_root, bounds.Y - parent.Top - (parent.Height / 2));
                }

                // Must exist before the OnBlur registrations below that pass it.
                _this = DotNetObjectReference.Create(this);
                await this.RootComponentService.OnBlur(_root, _this);
                await this.RootComponentService.Track(this.Select2, _container, 0, this.Height);
                // The list gets focus first; when a search box exists, focus then moves to it, so
                // typing can start at once.
                await _root.FocusAsync();
                if (this.SearchFilter != null)
                {
                    await this.RootComponentService.OnBlur(_search, _this);
                    await _search.FocusAsync();
                }

            }
            // The add button exists only while it is shown, so its blur is watched from then on.
            if (_showAddButton)
                await this.RootComponentService.OnBlur(_addButton, _this);
        }

        /// <summary>
        /// Called from script under the name OnJQueryBlur whenever a registered element blurs.
        /// </summary>
        [JSInvokable("OnJQueryBlur")]
        public async void OnBlur()
        {
            // With a search box, focus may move between the list, the search input and the Add
            // button without closing; OnLostFocus fires only when none of them has focus.
            if (this.SearchFilter != null)
            {
                bool _rootFocus = await JSRuntime.InvokeAsync<bool>("VelvobexComponent.HasFocus", _root);
                bool _searchFocus = await JSRuntime.InvokeAsync<bool>("VelvobexComponent.HasFocus", _search);
                // Short-circuits, so no script call is made for an Add button that is not
                // rendered.
                bool _addFocus = _showAddButton && await JSRuntime.InvokeAsync<bool>("VelvobexComponent.HasFocus", _addButton);

                if (!_rootFocus && !_searchFocus && !_addFocus)
                    await this.OnLostFocus.InvokeAsync();
            }
            else await this.OnLostFocus.InvokeAsync();
        }

        /// <summary>
        /// Multi-select toggles the clicked item in the local SelectedItems list, adding new items
        /// at the front; single-select replaces SelectedItem. In both cases the clicked item is
        /// passed to the callback, including when it was just removed.
        /// </summary>
        async Task OnClick(TValue model)
        {
            if (MultiSelect)
            {
                if (SelectedItems.Contains(model))
                    SelectedItems.Remove(model);
                else SelectedItems.Insert(0, model);
            }
            else SelectedItem = model;

            if (OnSelectedItemChanged.HasDelegate) await OnSelectedItemChanged.InvokeAsync(model);
        }
        /// <summary>
        /// Does nothing unless OnAddClicked is bound; lost focus is raised before the typed text is
        /// handed over.
        /// </summary>
        async Task OnAdd()
        {
            if (OnAddClicked.HasDelegate)
            {
                await OnLostFocus.InvokeAsync();
                await OnAddClicked.InvokeAsync(_searchText);
            }
        }
        /// <summary>
        /// For example, with ShowAdd and a filter set, text "xyz" that matches no item shows the
        /// Add button, while blank text or any match hides it.
        /// </summary>
        private async Task OnInput(ChangeEventArgs e)
        {
            _searchText = e.Value?.ToString();
            _showAddButton = this.ShowAdd && this.SearchFilter != null && !string.IsNullOrWhiteSpace(_searchText)
                && !this.Items.Any(item => this.SearchFilter.Invoke(item, _searchText));
            StateHasChanged();

            await Task.CompletedTask;
        }

        /// <summary>
        /// Has effect only together with a SearchFilter.
        /// </summary>
        [Parameter] public bool ShowAdd { get; set; }

        [Parameter] public bool MultiSelect { get; set; }

        [Parameter] public double Width { get; set; }

        [Parameter] public double Height { get; set; }

        /// <summary>
        /// Drives aria-selected and the initial scroll; OnClick updates it locally in single-select
        /// mode.
        /// </summary>
        [Parameter] public TValue SelectedItem { get; set; }

        /// <summary>
        /// Called for every rendered item without a null check, so it must be supplied.
        /// </summary>
        [Parameter] public RenderFragment<TValue> Item { get; set; }

        [Parameter] public IEnumerable<TValue> Items { get; set; }

        [Inject] IRootComponentService RootComponentService { get; set; }

        [Inject] IJSRuntime JSRuntime { get; set; }

        [Parameter] public EventCallback<TValue> OnSelectedItemChanged { get; set; }

        [Parameter] public EventCallback<string> OnAddClicked { get; set; }

        [Parameter] public EventCallback OnLostFocus { get; set; }

        [Parameter] public EventCallback<string> OnSearch { get; set; }

        /// <summary>
        /// Passed to Track together with the container and Height on first render.
        /// </summary>
        [Parameter] public ElementReference Select2 { get; set; }

        /// <summary>
        /// Supplies the selected items and the IsInstance comparer used to mark selection.
        /// </summary>
        [Parameter] public DynamicSelect<TValue> Select { get; set; }

        /// <summary>
        /// Returns true when an item matches the text; its presence also shows the search box and
        /// changes how blur is handled.
        /// </summary>
        [Parameter] public Func<TValue, string, bool> SearchFilter { get; set; }
        private Dictionary<TValue, ElementReference> elementReferenceCache = new Dictionary<TValue, ElementReference>();
        /// <summary>
        /// The multi-select list that OnClick toggles.
        /// </summary>
        private List<TValue> SelectedItems { get; set; } = new List<TValue>();
        string HighlightedItem = "";
        }
}
