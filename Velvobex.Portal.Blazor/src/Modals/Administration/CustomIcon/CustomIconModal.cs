using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Modals.Administration.Icon;

namespace Velvobex.Portal.Blazor.Modals.Administration.CustomIcon
{
    /// <summary>
    /// The icon dialog as the icon register opens it: IconId names the icon, IsCreate makes a new
    /// one. The form, load and save are IconModal's.
    /// </summary>
    public class CustomIconModal : IconModal
    {
        [Parameter] public string IconId { get => Id; set => Id = value; }

        [Parameter] public bool IsCreate { get => IsNew; set => IsNew = value; }
    }
}
