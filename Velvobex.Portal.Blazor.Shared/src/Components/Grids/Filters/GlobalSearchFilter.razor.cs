/*
 * Renders a search box that edits the text filter of one entry in the cascaded grid's filter
 * context, the entry named by the Filter parameter.
 */
#nullable enable

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids.Filters;

public class GlobalSearchFilter<TGridModel> : VelvobexComponentBase
{
    [Parameter] public string? Name { get; set; }
    [Parameter] public string? Filter { get; set; }
    [CascadingParameter] public IStringLocalizer? T { get; set; }
    [CascadingParameter] public QueryGrid<TGridModel>? QueryGrid { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Renders nothing until both the grid and the localizer are cascaded from an ancestor.
        if (QueryGrid != null && T != null)
        {
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "class", "nav-item m-1 ml-3 w-auto");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "search");
            builder.AddAttribute(6, "class", "form-control wmin-xl-200");
            builder.AddAttribute(7, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
            // Read from the filter entry on each render, so the box shows the entry's value even
            // when it is set elsewhere.
            builder.AddAttribute(8, "value", BindConverter.FormatValue(QueryGrid.FilterContext[Filter].Filter));
            // Bound to oninput, so every keystroke writes the current text into the filter entry
            // instead of waiting for a change event. SetUpdatesAttributeName below tells the
            // renderer that this event updates the value attribute.
            builder.AddAttribute(9, "oninput", EventCallback.Factory.CreateBinder(this, (string? value) => QueryGrid.FilterContext[Filter].Filter = value, QueryGrid.FilterContext[Filter].Filter));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n            ");
            builder.AddMarkupContent(11, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
