/*
 * Shows a PdfViewer and drives a server-side PDF render of ReportId over an event stream. Each
 * parameter set creates a new EventId that names both the stream channel and the render job. Once
 * the EventSource connects, a RenderReportRequest is posted. ReportRendering messages then update
 * progress until the status is "Complete", when the viewer loads the rendered report for the same
 * EventId, or "Failed", when an error box is rendered under the viewer. Refresh posts the request
 * again under the current EventId.
 */
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Models;
using Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using Velvobex.Portal.ServiceModel.Domain.Report.Events;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ServiceStack.Text;

namespace Velvobex.Portal.Blazor.Shared.Components
{
    public class PdfReportViewer : VelvobexPageBase
    {
        private int Progress { get; set; }
        private string Status { get; set; }
        private string EventId { get; set; }
        private bool failedToRender;
        private string errorMessage;
        /// <summary>
        /// Derived from EventId, so each new EventId also gives EventSource a new channel Url.
        /// </summary>
        private string EventSourceUrl => $"api/event-stream?channel={EventId}";

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Parameter] public string ReportId { get; set; }
        [Parameter] public string Query { get; set; }

        private string documentUrl;

        /// <summary>
        /// Captured during rendering and null before that, which is why most calls on it use ?.
        /// </summary>
        private PdfViewer pdfViewer;

        private QuerySingleton<ExternalDocumentModel> externalDocument;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PdfViewer>(0);
            builder.AddAttribute(1, "Url", documentUrl);
            builder.AddComponentReferenceCapture(2, value => pdfViewer = (PdfViewer)value);
            builder.CloseComponent();

            if (failedToRender)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "content d-flex justify-content-center align-items-center");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "col-6");
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "alert alert-danger");
                builder.AddAttribute(9, "role", "alert");
                builder.OpenElement(10, "p");
                builder.AddAttribute(11, "class", "text-center mb-0");
                builder.AddContent(12, "Sorry, the report failed to render. ");
                builder.AddContent(13, errorMessage);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // Without a ReportId no stream is opened, so the connect-triggered render request is
            // never sent.
            if (!string.IsNullOrWhiteSpace(ReportId))
            {
                builder.OpenComponent<EventSource>(14);
                builder.AddAttribute(15, "Url", EventSourceUrl);
                builder.AddAttribute(16, "Connected", EventCallback.Factory.Create<EventSource>(this, EventSourceConnected));
                builder.AddAttribute(17, "MessageEvent", EventCallback.Factory.Create<CommandEvent>(this, EventSourceMessage));
                builder.CloseComponent();
            }
        }

        public async Task Refresh()
        {
            failedToRender = false;
            var uri = NavManager.ToAbsoluteUri(NavManager.Uri);
            // An explicit Query wins, even when it is empty. Otherwise the current address's query
            // string is used, leading "?" included, for example "?id=5".
            await Client.PostAsync(new RenderReportRequest(EventId, ReportId, "pdf", Query ?? uri.Query));
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            failedToRender = false;
            errorMessage = null;
            // A fresh id on every parameter set starts a new channel and render job, so messages
            // for the previous id no longer match the stream Url.
            EventId = Guid.NewGuid().ToString();
        }

        protected async Task EventSourceConnected(EventSource source)
        {
            // Puts the viewer into its rendering state before the request is posted, so progress
            // messages have somewhere to show.
            pdfViewer?.BeginRender();
            var uri = NavManager.ToAbsoluteUri(NavManager.Uri);
            await Client.PostAsync(new RenderReportRequest(EventId, ReportId, "pdf", Query ?? uri.Query));
        }

        protected async Task EventSourceMessage(CommandEvent e)
        {
            // The JSON is deserialized as ReportRendering before the command name is checked.
            // Messages with other commands are then ignored.
            var message = JsonSerializer.DeserializeFromString<ReportRendering>(e.Json);
            
            if (e.Command == nameof(ReportRendering))
            {
                Status = message.Status;
                Progress = message.Progress;
                pdfViewer?.Rendering(Progress);

                if (message.Status == "Complete")
                {
                    // The rendered report is fetched by the same EventId that named the job.
                    // Progress and Status are reset only after the load finishes.
                    await pdfViewer.Load(Client.GetUrl(new GetRenderedReport { Id = EventId}));
                    Progress = 0;
                    Status = "";
                    pdfViewer?.EndRender();
                }

                // Sets the flag and message read by BuildRenderTree to show the alert. Refresh and
                // the next parameter set clear the flag.
                if (message.Status == "Failed")
                {
                        pdfViewer?.EndRender();
                        failedToRender = true;
                        errorMessage = message.ErrorMessage;
                }
            }
        }
    }
}
