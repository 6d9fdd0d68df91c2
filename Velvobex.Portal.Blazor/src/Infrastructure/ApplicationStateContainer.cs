using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure;

/// <summary>State the whole app shares: the menu entry the user chose last, and word that the menu changed.</summary>
public class ApplicationStateContainer
{
    public NavigationModel SelectedNavigationItem { get; set; }

    /// <summary>Raised by a page that changed the menu's entries; the side menu loads them again.</summary>
    public event Func<Task> MenuChanged;

    public Task ChangeMenu() => MenuChanged?.Invoke() ?? Task.CompletedTask;
}
