/*
 * Loads one external document for the page: each time its parameters are set, it runs the base
 * step, then fetches the document whose Id is DocumentId through the shared client and keeps the
 * result for the markup.
 */
using Velvobex.Portal.Blazor.Shared.Components;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Models;
using Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Queries;

namespace Velvobex.Portal.Blazor.Pages.Viewers
{
    public partial class VideoViewer : VelvobexPageBase
    {
        [Parameter] public string DocumentId { get; set; }
        [Parameter] public string Header { get; set; }
        [Parameter] public string Details { get; set; }
        [Parameter] public string Icon { get; set; }

        /// <summary>
        /// Replaced as a whole by each fetch rather than updated in place.
        /// </summary>
        private QuerySingleton<ExternalDocumentModel> externalDocument;

        protected override async Task OnParametersSetAsync()
        {
            // The base step finishes before the fetch for the new DocumentId starts.
            await base.OnParametersSetAsync();

            // Fetched again on every parameter change; until it arrives, externalDocument is null
            // and the markup renders nothing.
            externalDocument = await Client.GetAsync<QuerySingleton<ExternalDocumentModel>>(new GetExternalDocument()
            {
                Id = this.DocumentId
            });
        }
    }
}
