/*
 * Blazor page that loads a report's parameter list, lets the user fill in values, and turns them
 * into a URL-encoded query for the PDF viewer. OnParametersSetAsync fetches the parameters each
 * time the route's ReportId is set, and decides through the lower-case reportId whether the report
 * counts as rendered. RenderReport builds the query and refreshes the viewer on every submit after
 * the first. LoadParameters fills one parameter's option list from data fetched with the other
 * parameters' current values.
 */
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using RouteAttribute = Microsoft.AspNetCore.Components.RouteAttribute;
using System.Linq.Expressions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Pages.Viewers
{
    [Authorize]
    [Route("/Reports/{ReportId}")]
    [Route("/Report/Render/{ReportId}")]
    public partial class ReportViewer : VelvobexPageBase
    {
        [Parameter] public string ReportId { get; set; }
        [Inject] NavigationManager NavManager { get; set; }
        string query { get; set; }
        /// <summary>
        /// Null or blank means the current report has not been rendered yet; only RenderReport and
        /// OnParametersSetAsync set it.
        /// </summary>
        string reportId { get; set; }
        private PdfReportViewer reportViewer;
        private List<ReportParameter> parameters;

        // A placeholder form until the parameters load, for a first render that comes before them.
        private EditContext editForm = new(new object());

        public async Task RenderReport()
        {
            try
            {
                await Block.Show();

                // Captured before reportId is assigned below, so only renders after the first call
                // Refresh.
                var first = string.IsNullOrWhiteSpace(reportId);

                var parameterValues = new Dictionary<string, string>();

                foreach(var parameter in parameters)
                {
                    // Add throws on a duplicate name; the finally still hides the block.
                    parameterValues.Add(parameter.Name, parameter.Value);
                }

                // Only values are URL-encoded, names are not; names "From" and "To" with values
                // "5" and "9" give "From=5&To=9".
                query = string.Join('&', parameterValues.Select(kvp => $"{kvp.Key}={kvp.Value.UrlEncode()}"));

                reportId = ReportId;

                if (!first)
                    await reportViewer.Refresh();
            }
            finally
            {
                await Block.Hide();
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            try
            { 
                editForm = new EditContext(new object());

                var result = await Client.GetAsync(new GetReportParameters()
                {
                    ReportId = this.ReportId
                });

                parameters = result;

                // A report with no parameters renders at once; switching to another report that
                // has parameters clears reportId, while reloading the same report keeps it.
                if (!parameters.Any())
                    reportId = this.ReportId;
                else if (reportId != this.ReportId)
                    reportId = null;

                await base.OnParametersSetAsync();
            }
            finally
            {
                await Block.Hide();
            }
        }

        public async void LoadParameters(ReportParameter param)
        {
            try
            {
                await Block.Show();

                var parameterValues = new Dictionary<string, string>();

                foreach (var parameter in parameters)
                {
                    // Reference comparison leaves out the parameter being loaded, so its options
                    // depend only on the others.
                    if (parameter != param)
                        parameterValues.Add(parameter.Name, parameter.Value);
                }

                var query = string.Join('&', parameterValues.Select(kvp => $"{kvp.Key}={kvp.Value.UrlEncode()}"));

                param.Data = await Client.GetAsync(new GetReportParameterData()
                {
                    ReportId = this.ReportId,
                    Id = param.Name,
                    Parameters = query
                });

                param.List = new List<KeyValuePair<string, object>>();

                // Each row holds column-name pairs; a missing KeyColumn yields a default pair, so
                // the key becomes null.
                foreach (var data in (List<ICollection<KeyValuePair<string, object>>>)param.Data)
                {
                    var key = data.Where(p => p.Key == param.KeyColumn).FirstOrDefault().Value;
                    var val = data.Where(p => p.Key == param.ValueColumn).FirstOrDefault().Value;

                    ((List<KeyValuePair<string, object>>)param.List).Add(new KeyValuePair<string, object>(key?.ToString(), val));
                }

                // The list is filled after awaits in an async void method, so the page is told to
                // re-render here.
                StateHasChanged();
            }
            catch (Exception)
            {
                // The data could not be loaded; the page stays as it is.
            }
            finally
            {
                await Block.Hide();
            }
        }
    }
}
