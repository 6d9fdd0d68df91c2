/*
 * Column with no backing property. It is identified by its Name parameter, renders a menu template
 * for each row and cannot be resized.
 */
using Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids
{
    public class MenuColumnType<TModel> : ColumnBase<TModel>, IColumn<TModel>
    {
        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public RenderFragment<TModel> Menu { get; set; }

        public MenuColumnType()
        {
            Resizable = false;
        }

        public override string GetName()
        {
            return Name;
        }

        public override string GetPropertyName()
        {
            // With no model property behind it, the name is also returned as the property name.
            return GetName();
        }
    }
}
