using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure;

/// <summary>State the whole app shares: the menu entry the user chose last.</summary>
public class ApplicationStateContainer
{
    public NavigationModel SelectedNavigationItem { get; set; }
}
