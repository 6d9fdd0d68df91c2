/*
 * Renders, stores and loads Stimulsoft reports for a customer and user, and renders HTML from a
 * template path or from inline content.
 */
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Velvobex.Portal.ServiceModel.Domain.Report;
using Stimulsoft.Report;

namespace Velvobex.Portal.ServiceModel.Service;

public interface IReportService
{
    /// <summary>
    /// Parameters arrive as a NameValueCollection, and renderProgress is an event handler raised
    /// with RenderReportEventArgs while the render runs.
    /// </summary>
    Task<ReportRender> RenderReport(string renderId, string customerId, string userId, string reportId, string format, string webApplicationPath, NameValueCollection parameters, EventHandler<RenderReportEventArgs> renderProgress, CancellationToken token = default(CancellationToken));

    Task UpdateReport(string resourceId, string xml);

    /// <summary>
    /// customerId and userId are optional and default to null.
    /// </summary>
    Task<StiReport> GetReportForId(string reportId, string customerId = null, string userId = null, CancellationToken token = default(CancellationToken));

    Task<string> RenderHtml(string reportPath, object parms = null, CancellationToken token = default(CancellationToken));

    /// <summary>
    /// Takes template text itself, where RenderHtml takes a path to it.
    /// </summary>
    Task<string> RenderHtmlContent(string contents, object parms = null, CancellationToken token = default(CancellationToken));
}
