/*
 * Builds a centred Bootstrap danger alert by hand with RenderTreeBuilder. Three nested divs handle
 * centring, column width and the alert itself, and each parameter then gets its own labelled
 * paragraph. The parameters are not validated, and every label renders whatever the values are.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Velvobex.Portal.Blazor.Pages.Portal
{
    /// <summary>
    /// Shows a fixed support message followed by the error text and two identifiers.
    /// </summary>
    public class Error : ComponentBase
    {
        [Parameter]
        public string ErrorMessage { get; set; }
        [Parameter]
        public string NavigationId { get; set; }
        [Parameter]
        public string ContentId { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "content d-flex justify-content-center align-items-center");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-6");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "alert alert-danger");
            builder.AddAttribute(6, "role", "alert");
            // AddMarkupContent inserts this constant string as raw HTML. The parameter lines below
            // are added as text instead.
            builder.AddMarkupContent(7, "<p class=\"text-center mb-0\">There was an error showing this page, please contact support.</p>");

            builder.OpenElement(8, "p");
            builder.AddAttribute(9, "class", "text-center mb-0");
            builder.AddContent(10, "Error: ");
            // AddContent writes plain text, so markup in the message is shown literally. A null
            // value leaves the "Error: " label with nothing after it.
            builder.AddContent(11, ErrorMessage);
            builder.CloseElement();

            // The sequence skips 12 and 17. Gaps are allowed because the renderer only needs each
            // number fixed to its source position and increasing.
            builder.OpenElement(13, "p");
            builder.AddAttribute(14, "class", "text-center mb-0");
            builder.AddContent(15, "NavigationId: ");
            builder.AddContent(16, NavigationId);
            builder.CloseElement();

            builder.OpenElement(18, "p");
            builder.AddAttribute(19, "class", "text-center mb-0");
            builder.AddContent(20, "ContentId: ");
            builder.AddContent(21, ContentId);
            builder.CloseElement();

            // These close the alert, the column and the outer div in reverse order of opening.
            // Every OpenElement needs exactly one matching CloseElement, or the render tree is
            // malformed.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
