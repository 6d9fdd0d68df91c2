/*
 * Page description holding a viewer type name, URL, widgets and string parameters. The constructor
 * defaults to the widget viewer with empty collections. TypeName has a protected setter, so only
 * subclasses such as the report and dashboard pages can change the viewer.
 */
using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models
{
    public class PageModel
    {
        public PageModel()
        {
            TypeName = "Velvobex.Portal.Blazor.Pages.Viewers.WidgetViewer";

            Parameters = new Dictionary<string, string>();
            Widgets = new List<WidgetModel>();
        }

        public string TypeName { get; protected set; }

        public string Url { get; set; }

        public List<WidgetModel> Widgets { get; set; }
        public Dictionary<string,string> Parameters { get; set; }
    }
}
