/*
 * PageModel variant that sets the widget list to null and points TypeName at the dashboard viewer.
 * The base constructor has already created Parameters, so adding ReportId there succeeds.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Content.Models
{
    public class DashboardPageModel : PageModel
    {
        public DashboardPageModel(string reportId)
        {
            Widgets = null;
            TypeName = "Velvobex.Portal.Blazor.Pages.Viewers.DashboardViewer";
            Parameters.Add("ReportId", reportId);
        }
    }
}
