/*
 * Renders a list of items under a search box: each item that passes the filter is drawn with the
 * Item template inside a scrolling column. Typing stores the search text and re-renders, and the
 * filtering is done inside BuildRenderTree. When no SearchFilter is given, the search box gets a
 * hide class and every item is shown.
 */
namespace Velvobex.Portal.Blazor.Shared.Components.Menus
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class FilterButtonDropdownItems<TValue> : ComponentBase
    {
        ElementReference _search;
        string _searchText;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "span");
            // With no SearchFilter the box is still rendered but gets the hide class.
            __builder.AddAttribute(1, "class", "select2-search select2-search--dropdown "+(SearchFilter == null? "select2-search--hide":""));
            __builder.OpenElement(2, "input");
            __builder.AddAttribute(3, "class", "select2-search__field");
            __builder.AddAttribute(4, "style", "padding-left: 0.875rem;");
            __builder.AddAttribute(5, "type", "search");
            __builder.AddAttribute(6, "autocomplete", "off");
            __builder.AddAttribute(7, "autocorrect", "off");
            __builder.AddAttribute(8, "autocapitalize", "none");
            __builder.AddAttribute(9, "spellcheck", "false");
            __builder.AddAttribute(10, "role", "searchbox");
            __builder.AddAttribute(11, "aria-autocomplete", "list");
            // Fires on every keystroke, so the list is re-filtered as the user types.
            __builder.AddAttribute(12, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, (e) => OnInput(e)));
            __builder.AddElementReferenceCapture(13, (__value) => {
                _search = __value;
            }
            );
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\r\n\r\n");
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "ml-3 mr-3 d-flex flex-column");
            __builder.AddAttribute(17, "style", "overflow-y: scroll; max-height: 75vh; "+CustomStyle);
            
            // Items must be non-null; foreach over null throws a NullReferenceException, and the
            // null-forgiving operator only silences the compiler warning.
            foreach (TValue item in Items!)
            {
                // An item is shown when there is no filter, when the search text is blank, or when
                // SearchFilter returns true for the item and the text.
                if(SearchFilter == null || string.IsNullOrWhiteSpace(_searchText) || SearchFilter.Invoke(item,_searchText))
                __builder.AddContent(18, Item.Invoke(item));
            }

            __builder.CloseElement();
        }

        [Parameter]
        public IEnumerable<TValue> Items { get; set; }
        [Parameter]
        public RenderFragment<TValue> Item { get; set; }
        [Parameter]
        public string Icon { get; set; }
        [Parameter]
        public string IconPrefix { get; set; } = "far";
        [Parameter]
        public string IconColour { get; set; }
        [Parameter]
        public string Colour { get; set; }
        [Parameter]
        public string CustomStyle { get; set; }
        [Parameter]
        public RenderFragment ChildContent { get; set; }
        [Parameter]
        public EventCallback OnClick { get; set; }
        [Parameter]
        public Func<TValue,string,bool>? SearchFilter { get; set; }


        /// <summary>
        /// A null event value leaves _searchText null, which counts as blank and shows all items.
        /// </summary>
        private async Task OnInput(ChangeEventArgs e)
        {
            _searchText = e.Value?.ToString();
            StateHasChanged();
            await Task.CompletedTask;
        }
        private async Task Clicked()
        {
            if (OnClick.HasDelegate)
            {
                await OnClick.InvokeAsync();
            }
        }
    }
    
}
