/*
 * Confirms and performs a page deletion inside a modal. The Delete button posts DeletePageCommand
 * under the spinner, then force-closes the cascaded ModalInstance with Ok(true), so no
 * unsaved-changes prompt appears. A WebServiceException is shown in the ErrorSummary and the
 * dialog stays open, so the user can retry or cancel. Cancel closes through CancelAsync with a
 * cancelled result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using ServiceStack;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;

namespace Velvobex.Portal.Blazor.Shared.Components.Pages
{
    /// <summary>
    /// Asks whether to delete the page (menu entry) Id and deletes it on the server; closes with
    /// Ok(true) once deleted, or cancelled. A server error keeps the dialog open and shows it.
    /// </summary>
    public class DeletePageModal : VelvobexComponentBase
    {
        /// <summary>
        /// Set by the reference capture in Body, so it is only available once the dialog has
        /// rendered; Delete calls it without a null check.
        /// </summary>
        private ErrorSummary _errorSummary;

        [CascadingParameter] private ModalInstance ModalInstance { get; set; }

        [Parameter] public string Id { get; set; }

        private async Task Delete()
        {
            // Messages from an earlier failed attempt are removed before each new try.
            _errorSummary.ClearErrors();
            try
            {
                // ExecuteWithSpinner shows the Block captured below while the post runs and hides
                // it in a finally, so the overlay is gone even when the post throws and the catch
                // below runs.
                await ExecuteWithSpinner(() => Client.PostAsync(new DeletePageCommand { Id = Id }));
                // ForceCloseAsync skips the unsaved-changes confirmation that CloseAsync would ask
                // for; Ok(true) is the value handed on as this modal's result.
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
            }
            catch (WebServiceException ex)
            {
                // Only WebServiceException is caught here; any other exception leaves this method.
                _errorSummary.DisplayErrors(ex);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenElement(2, "h5");
                header.AddAttribute(3, "class", "modal-title");
                header.AddContent(4, T["DeletePageTitle|Delete Page"].Value);
                header.CloseElement();
            }));
            builder.AddAttribute(5, "Body", (RenderFragment)(body =>
            {
                body.OpenComponent<Block>(6);
                // Fills the inherited Block property, which ExecuteWithSpinner needs in order to
                // show the overlay.
                body.AddComponentReferenceCapture(7, b => Block = (Block)b);
                body.CloseComponent();
                body.OpenComponent<ErrorSummary>(8);
                body.AddComponentReferenceCapture(9, e => _errorSummary = (ErrorSummary)e);
                body.CloseComponent();
                body.OpenElement(10, "p");
                body.AddContent(11, T["DeletePageMessage|Delete this page and its menu entry?"].Value);
                body.CloseElement();
            }));
            builder.AddAttribute(12, "Footer", (RenderFragment)(footer =>
            {
                footer.OpenElement(13, "button");
                footer.AddAttribute(14, "type", "button");
                footer.AddAttribute(15, "class", "btn btn-light");
                // CancelAsync closes with ModalResult.Cancel(), asking first only if changes were
                // marked.
                footer.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalInstance.CancelAsync()));
                footer.AddContent(17, T["Cancel|Cancel"].Value);
                footer.CloseElement();
                footer.OpenElement(18, "button");
                footer.AddAttribute(19, "type", "button");
                footer.AddAttribute(20, "class", "btn btn-danger");
                footer.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Delete));
                footer.AddContent(22, T["Delete|Delete"].Value);
                footer.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
