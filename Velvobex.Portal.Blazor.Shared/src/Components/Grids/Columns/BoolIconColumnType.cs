/*
 * Declares the parameters of the boolean icon column on top of the property column base. These are
 * a fixed icon or separate icons for true and false, a colour for each state, and extra CSS for
 * the cell.
 */
#nullable enable

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;
using Humanizer;


namespace Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;

public class BoolIconColumnType<TModel> : PropertyColumnType<TModel, bool>, IColumn<TModel>
{
    [Parameter] public string? Icon { get; set; }
    [Parameter] public string? TrueIcon { get; set; }
    [Parameter] public string? FalseIcon { get; set; }
    [Parameter] public string? TrueColour { get; set; }
    [Parameter] public string? FalseColour { get; set; }
    [Parameter] public string? Css { get; set; }
}
