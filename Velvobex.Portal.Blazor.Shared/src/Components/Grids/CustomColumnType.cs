/*
 * Column that extends the property column with its own row template and title, both set from
 * markup.
 */
using Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids
{
    public class CustomColumnType<TModel, TProperty> : PropertyColumnType<TModel, TProperty>, IColumn<TModel>
    {
        [Parameter]
        public RenderFragment<TModel> Custom { get; set; }

        [Parameter]
        public string Title { get; set; }

    }
}
