/*
 * Renders the component type TModal through the base class's RenderComponent helper, inside a div
 * with the classes "content full-height".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal
{
    public class ModalPage<TModal> : VelvobexComponentBase where TModal : class
    {
		protected override void BuildRenderTree(RenderTreeBuilder __builder)
		{
			__builder.OpenElement(0, "div");
			__builder.AddAttribute(1, "class", "content full-height");
			__builder.AddContent(2, this.RenderComponent<TModal>());
			__builder.CloseElement();
		}
	}
}
