/*
 * Renders a fixed-width grid column whose cells hold whatever the Menu delegate returns for each
 * row. The header shows the localized, humanized column name and has no sorting or resizing. Both
 * header and cells use the cw-{Size} class, so their widths always match.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using ServiceStack;
using Humanizer;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids.Columns
{
    public class MenuColumn<TModel> : MenuColumnType<TModel>
    {
        protected override void OnInitialized()
        {
            this.GridHeader = __builder =>
            {
                __builder.OpenElement(0, "th");
                __builder.AddAttribute(1, "class", "cw-" + this.Size.ToString());
                __builder.AddContent(2, T[$"{GetName()}|{GetName().Humanize().ToTitleCase()}"]);
                __builder.CloseElement();
            };
            this.GridRow = model => __builder =>
            {
                __builder.OpenElement(3, "td");
                __builder.AddAttribute(4, "class", "cw-" + this.Size.ToString());
                __builder.AddContent(5, this.Menu(model));
                __builder.CloseElement();
            };
        }
    }
}
