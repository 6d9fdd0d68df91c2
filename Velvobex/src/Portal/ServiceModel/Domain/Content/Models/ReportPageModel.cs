/*
 * PageModel variant that sets widgets to null, selects the report viewer and stores reportId under
 * ReportId in the dictionary the base constructor created.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Content.Models
{
    public class ReportPageModel : PageModel
    {
        public ReportPageModel(string reportId)
        {
            Widgets = null;
            TypeName = "Velvobex.Portal.Blazor.Pages.Viewers.ReportViewer";
            Parameters.Add("ReportId", reportId);
        }
    }
}
