/*
 * Lays out a modal's content box as header, body and footer sections. Each section is a fixed
 * wrapper div holding the matching RenderFragment parameter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal
{
    public class ModalComponent : VelvobexComponentBase
    {
        [Parameter]
        public RenderFragment? Header { get; set; }
        [Parameter]
        public RenderFragment? Body { get; set; }
        [Parameter]
        public RenderFragment? Footer { get; set; }

		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenElement(0, "div");
			__builder.AddAttribute(1, "class", "modal-content");
			__builder.OpenElement(2, "div");
			__builder.AddAttribute(3, "class", "modal-header header-elements-inline");
			// A null fragment adds nothing, but its wrapper div is still emitted, so an empty
			// header, body or footer still appears in the markup.
			__builder.AddContent(4, Header);
			__builder.CloseElement();
			__builder.AddMarkupContent(5, "\r\n    ");
			__builder.OpenElement(6, "div");
			__builder.AddAttribute(7, "class", "modal-body");
			__builder.AddContent(8, Body);
			__builder.CloseElement();
			__builder.AddMarkupContent(9, "\r\n    ");
			__builder.OpenElement(10, "div");
			__builder.AddAttribute(11, "class", "modal-footer");
			__builder.AddContent(12, Footer);
			__builder.CloseElement();
			__builder.CloseElement();
		}
	}
}
