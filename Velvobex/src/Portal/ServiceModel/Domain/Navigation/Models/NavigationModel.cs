using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Models
{
    /// <summary>An entry of the side menu: a page (content) or a submenu with children.</summary>
    public class NavigationModel : PortalModel
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public string CustomerId { get; set; }
        public string ParentNavigationId { get; set; }
        public string ContentId { get; set; }
        public ContentModel Content { get; set; }
        public bool IsSubMenu { get; set; }
        public bool IsRoot { get; set; }
        public string Icon { get; set; }
        public int Order { get; set; }
        public List<NavigationModel> Children { get; set; } = new();

        public bool ShowEdit { get; set; }
        public bool ShowConfirmDelete { get; set; }
        public bool ShowAddContent { get; set; }
        public bool ShowAddSubmenu { get; set; }

        /// <summary>True when this entry or one below it leads to content the user can see.</summary>
        public bool HasContent(List<ContentModel> contentItems) =>
            (ContentId != null && contentItems.Any(c => c.Id == ContentId))
            || (Children ?? new()).Any(c => c.HasContent(contentItems));
    }
}
