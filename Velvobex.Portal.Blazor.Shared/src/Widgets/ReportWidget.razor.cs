/*
 * Shows a report as a PDF that the server renders while reporting progress over an event stream.
 * Each parameter update clears any earlier error and creates a fresh EventId. When ReportId is not
 * blank, an EventSource subscribes to that id's channel. Once it connects, the widget puts the PDF
 * viewer into rendering mode and posts a render request carrying the page's query string. Messages
 * for the same EventId then drive the viewer's progress until "Complete" loads the rendered
 * document or "Failed" shows an error box under the viewer.
 */
using global::ServiceStack;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Models;
using Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using Velvobex.Portal.ServiceModel.Domain.Report.Events;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack.Text;
using System;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

/// <summary>
/// Widget
/// </summary>
[Authorize(Roles = "GodMode")]
public class ReportWidget : VelvobexWidgetBase<ReportWidgetEditor>, IWidget
{
    //
    // Fields
    //
    #region Variables

    private bool failedToRender = false;
    /// <summary>
    /// Set only from a "Failed" message, and shown after the fixed apology text.
    /// </summary>
    private String errorMessage;
    private string documentUrl;

    //
    // Util Widgets
    //
    private PdfViewer pdfViewer;

    private QuerySingleton<ExternalDocumentModel>? externalDocument;

    #endregion Variables

    //
    // Externals
    //
    #region Externals
    #endregion Externals

    //
    // Properties
    //
    #region Properties
    private int Progress { get; set; }

    /// <summary>
    /// Mirrors the last Status received from the event stream; it is cleared to "" once the report
    /// is complete.
    /// </summary>
    private String Status { get; set; }

    /// <summary>
    /// A new Guid string on each parameter update. It names the event channel, identifies the
    /// render request and filters incoming messages, so all three must come from the same value.
    /// </summary>
    private String EventId { get; set; }

    /// <summary>
    /// A null or whitespace value suppresses the EventSource, so no render request is ever sent.
    /// </summary>
    [Parameter]
    public String? ReportId { get; set; }

    /// <summary>
    /// For example, an EventId of "abc" gives "api/event-stream?channel=abc", a relative URL.
    /// </summary>
    private String EventSourceUrl => $"api/event-stream?channel={EventId}";

    #endregion Properties

    //
    // Methods
    //
    #region Event Handler
    public void SetReportId(String id)
    {
        ReportId = id;
    }
    #endregion EventHandler

    //
    // Framework Methods
    //
    #region Framework Methods
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The PdfViewer is rendered whether or not ReportId is set, so it exists, and is captured,
        // before any render message arrives.
        __builder.OpenComponent<PdfViewer>(0);
        __builder.AddAttribute(1, "Url", documentUrl);
        // Callers use pdfViewer?. because the field stays null until this capture runs.
        __builder.AddComponentReferenceCapture(2, (__value) =>
        {
            pdfViewer = (PdfViewer)__value;
        }
        );
        __builder.CloseComponent();
        // The error box is rendered below the viewer only after a "Failed" message, and is cleared
        // by the next parameter update.
        if (failedToRender)
        {
            __builder.OpenElement(3, "div");
            __builder.AddAttribute(4, "class", "content d-flex justify-content-center align-items-center");
            __builder.OpenElement(5, "div");
            __builder.AddAttribute(6, "class", "col-6");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "alert alert-danger");
            __builder.AddAttribute(9, "role", "alert");
            __builder.OpenElement(10, "p");
            __builder.AddAttribute(11, "class", "text-center mb-0");
            __builder.AddContent(12, "Sorry, the report failed to render. ");
            __builder.AddContent(13, errorMessage);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        // The EventSource is rendered after the viewer and only when there is a report to request;
        // its connection is what triggers the request.
        if (!string.IsNullOrWhiteSpace(ReportId))
        {
            __builder.OpenComponent<EventSource>(14);
            __builder.AddAttribute(15, "Url", EventSourceUrl);
            // Connected fires EventSourceConnected, which sends the render request, so the request
            // goes out only after the widget is subscribed to its channel.
            __builder.AddAttribute(16, "Connected", EventCallback.Factory.Create<EventSource>(this, EventSourceConnected));
            __builder.AddAttribute(17, "MessageEvent", EventCallback.Factory.Create<CommandEvent>(this, EventSourceMessage));
            __builder.CloseComponent();
        }
    }

    /// <summary>
    /// Reports false for the base class's SupportQuery.
    /// </summary>
    public override bool SupportQuery => false;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // reset the widget incase the previous one failed to render a report
        failedToRender = false;
        errorMessage = null;
        // A new EventId also changes EventSourceUrl. Messages still arriving under an older id
        // fail the id check in EventSourceMessage and are ignored.
        EventId = Guid.NewGuid().ToString();
    }

    #endregion Framework Methods

    #region Event Source Event Handler

    protected async Task EventSourceConnected(EventSource source)
    {
        // Puts the viewer into rendering mode before the request is sent.
        pdfViewer?.BeginRender();
        // Uri.Query keeps its leading "?", so a page at "/dash?region=north" sends
        // "?region=north", and a page without a query sends an empty string.
        var uri = NavManager.ToAbsoluteUri(NavManager.Uri);
        // Sends EventId, ReportId, the string "pdf" and the query; the server's progress replies
        // are matched against the same EventId.
        await Client.PostAsync(new RenderReportRequest(EventId, ReportId, "pdf", uri.Query));
    }

    protected async Task EventSourceMessage(CommandEvent e)
    {
        // The JSON is deserialized before the command name is checked, so every incoming message
        // is parsed as ReportRendering.
        var m = JsonSerializer.DeserializeFromString<ReportRendering>(e.Json);
        // Both checks must pass: the command must be ReportRendering and the id must be this
        // widget's current EventId.
        if (e.Command == nameof(ReportRendering) && m.Id == EventId)
        {
            // Update Progress bar here
            Status   = m.Status;
            Progress = m.Progress;
            // Each progress value is passed on to the viewer as it arrives.
            pdfViewer?.Rendering(Progress);

            // The rendered document is fetched from the URL that Client builds for
            // GetRenderedReport with the same EventId.
            if (m.Status == "Complete")
            {
                // When report is complete, render the report
                await pdfViewer.Load(Client.GetUrl(new GetRenderedReport() { Id = EventId }));
                // Progress and Status are reset only after the document has loaded.
                Progress = 0;
                Status   = "";
                pdfViewer?.EndRender();
            }
            // Handle render failure
            if (m.Status == "Failed")
            {
                // Leaves rendering mode before the error box is shown.
                pdfViewer?.EndRender();
                // Setting these shows the error box on the next render; the PDF viewer stays
                // rendered above it.
                failedToRender = true;
                errorMessage   = m.ErrorMessage;
            }
        }
    }
    #endregion

    //
    // Properties
    //
    #region  Injects

    [Inject]
    private NavigationManager NavManager { get; set; }

    #endregion Injects

}
