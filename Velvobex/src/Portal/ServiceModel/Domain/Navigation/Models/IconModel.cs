using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;

namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Models
{
    /// <summary>An icon that a menu entry, page or pin can show.</summary>
    public class IconModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IconSource Source { get; set; }
        public IconAttributes Attributes { get; set; } = new();
    }

    public class IconAttributes
    {
        public string Unicode { get; set; }
    }
}
