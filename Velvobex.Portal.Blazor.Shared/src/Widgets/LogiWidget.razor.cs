/*
 * Shows a report whose URL is requested from the server by host, application and report name, with
 * no data query. Each parameter update runs Reload, which posts GetLogiUrl and keeps the returned
 * model or an error message in fields.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Logi.Models;
using Velvobex.Portal.ServiceModel.Domain.Logi.Queries;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

public partial class LogiWidget: VelvobexWidgetBase<LogiWidgetEditor>
{
    [Parameter] public string Host { get; set; }
    [Parameter] public string Application { get; set; }
    [Parameter] public string Report { get; set; }
    [Parameter] public bool Debug { get; set; }
    private string url;
    private string error;
    private LogiUrlModel model;

    public override bool SupportQuery => false;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await Reload();
    }

    private async Task Reload()
    {
        // When any of the three names is blank, no request is made and the previous model and
        // error are kept.
        if (string.IsNullOrWhiteSpace(Application)
            || string.IsNullOrWhiteSpace(Host)
            || string.IsNullOrWhiteSpace(Report))
        {
            return;
        }

        error = null;
        try
        {
            var response = await Client.PostAsync(new GetLogiUrl
            {
                Application = Application,
                Host = Host,
                Report = Report,
                Debug = Debug
            });
            model = response.Item;
            if (!string.IsNullOrWhiteSpace(model.Error))
            {
                error = model.Error;
            }
        }
        catch (WebServiceException ex)
        {
            // Only service errors are turned into a message here; any other exception propagates
            // out of the parameter update.
            error = ex.ErrorMessage;
        }
    }

    /// <summary>
    /// The setters only assign a value; the URL is requested again on the next parameter update,
    /// not when a setter is called.
    /// </summary>
    public void SetHost(string host)
    {
        Host = host;
    }
    public void SetApplication(string application)
    {
        Application = application;
    }
    public void SetReport(string report)
    {
        Report = report;
    }

    public void SetDebug(bool debug)
    {
        Debug = debug;
    }
}
