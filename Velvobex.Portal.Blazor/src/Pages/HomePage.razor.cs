/*
 * Catch-all page for signed-in users that shows a page of the legacy host inside an ExternalFrame.
 * A Block overlay is shown on load and hidden when the frame reports it has loaded. It appears
 * again whenever the frame reports a change.
 */
using Humanizer;
using Serilog;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using System.Threading.Tasks;
using ServiceStack;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Pages;

namespace Velvobex.Portal.Blazor.Pages
{
    [Authorize]
    [Microsoft.AspNetCore.Components.Route("/{*catchall}")]
    public class HomePage : VelvobexPageBase
    {
        [Parameter]
        public string catchall { get; set; }
        /// <summary>
        /// Filled by the reference capture below after rendering; Change and Loaded act on it.
        /// </summary>
        Block block;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", true);
            builder.AddComponentReferenceCapture(2, value => block = (Block)value);
            builder.CloseComponent();
            builder.OpenComponent<ExternalFrame>(4);
            // Maps the rest of the path onto the legacy host. For example, /reports/daily gives
            // LegacyHostAddress + "/reports/daily". At the root, catchall is null and the URL ends
            // in a single slash.
            builder.AddAttribute(5, "Url", Program.LegacyHostAddress + "/" + catchall);
            builder.AddAttribute(6, "OnChange", EventCallback.Factory.Create(this, Change));
            builder.AddAttribute(7, "OnLoad", EventCallback.Factory.Create(this, Loaded));
            builder.CloseComponent();
        }

        private async Task Change()
        {
            await block?.Show();
        }
        private async Task Loaded()
        {
            await block.Hide();
        }

    }
}
