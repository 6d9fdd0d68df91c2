using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;

namespace Velvobex.Portal.Blazor.Pages.Navigation;

internal static class NavigationTreeExtensions
{
    /// <summary>The entry with this id among the items or anywhere below them, depth first; null when none has it.</summary>
    internal static NavigationModel FindInTree(this IEnumerable<NavigationModel> items, string id)
    {
        foreach (var item in items ?? Enumerable.Empty<NavigationModel>())
        {
            if (item.Id == id)
                return item;
            var found = item.Children.FindInTree(id);
            if (found != null)
                return found;
        }
        return null;
    }
}
