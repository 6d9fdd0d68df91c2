/*
 * Base class for grid columns. It holds the flags, sizes and header and row templates that every
 * column shares, and it registers the column with the grid that is cascaded to it. Concrete
 * columns supply the name and the property name.
 */
using Microsoft.AspNetCore.Components.Rendering;
using ServiceStack.DataAnnotations;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids
{
    public abstract class ColumnBase<TModel> : VelvobexComponentBase, IColumn<TModel>
    {
        [Ignore]
        [CascadingParameter]
        public QueryGrid<TModel> QueryGrid { get; set; }
        /// <summary>
        /// This is not a [Parameter], so only code sets it. Derived constructors can turn it off
        /// after this base constructor has set it to true.
        /// </summary>
        public bool Resizable { get; set; }

        [Parameter]
        public bool Visible { get; set; }
        
        [Parameter]
        public int Size { get; set; }

        [Parameter]
        public bool Sorting { get; set; } = true;

        [Parameter]
        public int? OverrideSize { get; set; }

        [Ignore]
        [Parameter]
        public RenderFragment GridHeader { get; set; }

        [Ignore]
        [Parameter]
        public RenderFragment<TModel> GridRow { get; set; }


        [Inject]
        protected IStringLocalizer<ColumnBase<TModel>> T { get; set; }


        protected ColumnBase()
        {
            OverrideSize = null;
            Resizable = true;
            Visible = true;
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // This runs after every parameter update, so the grid is called again on each
            // re-render. A column placed outside any QueryGrid skips registration.
            this.QueryGrid?.AddQueryGridColumn(this);
        }

        public abstract string GetName();

        public abstract string GetPropertyName();
    }
}
