/*
 * Grid column contract: visibility, optional size override, display and property names, header and
 * per-row render fragments.
 */
using Microsoft.AspNetCore.Components;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;

public interface IColumn<TModel> 
{
    bool Visible { get; set; }

    int? OverrideSize { get; set; }

    string GetName();

    string GetPropertyName();

    RenderFragment GridHeader { get; set; }

    RenderFragment<TModel> GridRow { get; set; }
}
