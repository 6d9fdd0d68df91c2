using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;

namespace Velvobex.Portal.Blazor.Shared.Models
{
    /// <summary>What the page dialog hands back: the menu entry, its content, and the address to open.</summary>
    public class NavigationContent
    {
        public NavigationModel NavigationModel { get; set; }
        public ContentModel ContentModel { get; set; }
        public string Url { get; set; }
    }
}
