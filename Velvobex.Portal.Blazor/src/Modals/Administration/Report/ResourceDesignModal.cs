/*
 * Hosts a report designer in an extra-large modal and saves the report it produces. The
 * ReportDesigner child receives the report Id and raises Save with the report as a string. OnSave
 * posts that string to the service in an UpdateReportRequest. The footer offers only a Close
 * button.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Modals.Administration.Report
{
    [StringLocalizerKey("ResourceDesign")]
    [Modal("Resource Designer", ModalSize.ExtraLarge, null, true, false)]
    public class ResourceDesignModal : VelvobexComponentBase
    {
        /// <summary>
        /// Passed to ReportDesigner as ReportId and reused as the request Id in OnSave, so both
        /// refer to the same report.
        /// </summary>
        [Parameter] public string Id { get; set; }
        [CascadingParameter] public ModalInstance ModalInstance { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenElement(2, "h5");
                header.AddAttribute(3, "class", "modal-title");
                header.AddContent(4, T["DesignResourceLabel|Resource Designer"].Value);
                header.CloseElement();
            }));
            builder.AddAttribute(5, "Body", (RenderFragment)(body =>
            {
                body.OpenComponent<Block>(6);
                body.AddAttribute(7, "ShowOnLoad", false);
                body.AddComponentReferenceCapture(8, component => Block = (Block)component);
                body.CloseComponent();
                body.AddMarkupContent(9, "\r\n        ");
                body.OpenComponent<ReportDesigner>(10);
                body.AddAttribute(11, "ReportId", Id);
                // The callback's receiver is this, so the modal re-renders after each OnSave
                // completes.
                body.AddAttribute(12, "Save", EventCallback.Factory.Create<string>(this, OnSave));
                body.AddAttribute(13, "CssClass", "h-100");
                body.CloseComponent();
            }));
            builder.AddAttribute(14, "Footer", (RenderFragment)(footer =>
            {
                footer.OpenElement(15, "div");
                footer.AddAttribute(16, "class", "d-flex justify-content-end m-2");
                footer.OpenElement(17, "button");
                footer.AddAttribute(18, "type", "button");
                footer.AddAttribute(19, "class", "btn btn-danger text-white");
                // Close ends the modal without passing a result; saving is done only from inside
                // the designer.
                footer.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalInstance.CloseAsync()));
                footer.AddContent(21, T["Global_CloseButton|Close"].Value);
                footer.CloseElement();
                footer.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs on each Save from the designer. It posts the string as given, shows no spinner, and
        /// leaves the modal open afterwards.
        /// </summary>
        public async Task OnSave(string xml)
        {
            var request = new UpdateReportRequest();
            request.Id = Id;
            request.Report = xml;

            await Client.PostAsync(request);
        }

        [Inject] private IStringLocalizer<ResourceDesignModal> T { get; set; }
    }
}
