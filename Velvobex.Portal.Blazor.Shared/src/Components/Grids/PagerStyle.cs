/*
 * Pager display choice for grids: Hidden, Small or Large. The enum carries no further data, and
 * its numeric values run from 0 to 2.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids;

public enum PagerStyle
{
    Hidden,
    Small,
    Large
}
