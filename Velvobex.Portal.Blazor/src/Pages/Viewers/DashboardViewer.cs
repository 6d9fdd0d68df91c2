using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using ScriptReportViewer = Velvobex.Portal.Blazor.Shared.Components.ReportViewer;

namespace Velvobex.Portal.Blazor.Pages.Viewers
{
    /// <summary>
    /// The page of a dashboard content (DashboardPageModel): the dashboard named by ReportId,
    /// shown in the script report viewer over the whole content area.
    /// </summary>
    [Authorize]
    [Route("/Dashboards/{ReportId}")]
    public class DashboardViewer : VelvobexPageBase
    {
        [Parameter] public string ReportId { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content full-height pb-0");
            builder.OpenComponent<ScriptReportViewer>(2);
            builder.AddAttribute(3, "CssClass", "w-100 h-100");
            builder.AddAttribute(4, "ReportId", ReportId);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
