/*
 * Renders an iframe for Url with a spinner overlay. After the first render it registers the iframe
 * with the VelvobexExternalFrame script, passing a .NET reference, a per-instance Guid and Prefix.
 * The iframe's load and change events raise OnLoad and OnChange. Each address the script reports
 * through UrlChanged goes first to the parent, then is turned into an absolute address under
 * BaseUri plus Prefix and handed to the NavigationManager. Disposal releases the script instance
 * by the same Guid.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Reflection;

namespace Velvobex.Portal.Blazor.Shared.Components
{
    /// <summary>
    /// An iframe whose in-frame navigation is mirrored into the browser address bar. The
    /// VelvobexExternalFrame script reports each new frame address through UrlChanged.
    /// </summary>
    public class ExternalFrame : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Identifies this frame to the script in both the Create and the Dispose calls.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();

        private DotNetObjectReference<ExternalFrame>? _this;
        private ElementReference _element;

        [Inject] IJSRuntime? JsRuntime { get; set; }
        [Inject] NavigationManager? NavManager { get; set; }
        [Parameter] public string? Url { get; set; }
        [Parameter] public string? Prefix { get; set; }
        [Parameter] public EventCallback<string> OnUrlChanged { get; set; }
        [Parameter] public EventCallback OnLoad { get; set; }
        [Parameter] public EventCallback OnChange { get; set; }

        public ExternalFrame()
        {
            // Starts as empty so the address concatenation in UrlChanged works without a
            // parent-supplied prefix.
            Prefix = "";
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "iframe");
            builder.AddAttribute(1, "src", Url);
            builder.AddAttribute(2, "style", "flex-grow: 1;border: none;margin: 0;padding: 0;");
            // Change and Loaded are wired as DOM handlers on the iframe and only forward to the
            // parent callbacks.
            builder.AddAttribute(3, "onchange", (Func<Task>)Change);
            builder.AddAttribute(4, "onload", (Func<Task>)Loaded);
            builder.AddElementReferenceCapture(5, value => _element = value);
            builder.AddMarkupContent(6, "<div class=\"blockUI blockMsg blockElement\" style=\"z-index: 1011; position: absolute; padding: 0px; margin: 0px; width: 30%; top: 603px; left: 511.5px; text-align: center; color: rgb(0, 0, 0); border: 0px; background-color: transparent; cursor: wait;\"><i class=\"fad fa-spinner-third spinner fa-4x text-primary\"></i></div>");
            builder.CloseElement();
        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                _this = DotNetObjectReference.Create(this);

                // Prefix is sent to the script as well as used in UrlChanged when the address is
                // built.
                await JsRuntime!.InvokeVoidAsync("VelvobexExternalFrame.Create", _this, _id, _element , Prefix);
            }
        }

        public async Task Change()
        {
            await OnChange.InvokeAsync();
        }

        public async Task Loaded()
        {
            await OnLoad.InvokeAsync();
        }

        [JSInvokable]
        public async Task UrlChanged(string url)
        {
            // The parent receives the address exactly as reported, before any "/v1" prefix is
            // stripped.
            await OnUrlChanged.InvokeAsync(url);
            
            if (url.StartsWith("/v1"))
            {
                // Drops the first three characters. For example, with url "/v1/orders", BaseUri
                // ".../app/" and Prefix "ext", the address becomes ".../app/ext" plus "/orders".
                // With an empty Prefix, the trailing slash is trimmed first, giving
                // ".../app/orders".
                url = url.Substring(3);
            } 
            
            // SetLocation is looked up by name at runtime and called with the new absolute address,
            // no history state and true. If no method of that name is found, the null-forgiving
            // access throws.
            NavManager!.GetType().GetMethod("SetLocation")!.Invoke(NavManager, new object[] {(NavManager.BaseUri + Prefix).TrimEnd('/') + url, null, true});
        }

        #region IAsyncDisposable

        [Inject] IJSRuntime JSRuntime { get; set; }

        public async ValueTask DisposeAsync()
        {
            // Uses the same _id given to Create.
            await JsRuntime!.InvokeVoidAsync("VelvobexExternalFrame.Dispose", _id);
        }

        #endregion
    }
}
