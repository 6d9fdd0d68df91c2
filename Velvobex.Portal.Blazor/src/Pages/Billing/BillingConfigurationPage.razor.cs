/*
 * Wraps BillingConfigurationComponent in a full-height content div.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Components.Billing;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Pages.Billing
{
    /// <summary>
    /// Restricts the page to users in the GodMode role.
    /// </summary>
    [Authorize(Roles = "GodMode")]
    [Route("/BillingConfiguration")]
    public class BillingConfigurationPage : VelvobexPageBase
    {
        /// <summary>
        /// Renders only the wrapper and the component; all billing behaviour lives in the
        /// component.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "content full-height");
            __builder.OpenComponent<BillingConfigurationComponent>(2);
            __builder.CloseComponent();

            __builder.CloseElement();
        }
    }
}
