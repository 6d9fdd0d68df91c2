/*
 * Renders a fixed block of camera markup inside a wrapper div. After the first render it passes a
 * .NET reference, the wrapper element and CSS selectors to the VelvobexCamera script, keyed by a
 * per-instance Guid. The script then calls PhotoTaken, Cancelled or CameraDenied, and each one
 * raises the matching parent EventCallback and returns a string to the script. Disposal asks the
 * script to drop the instance with the same Guid.
 */
#nullable enable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Velvobex.Portal.Blazor.Shared.Components
{
    /// <summary>
    /// Hosts a camera UI driven by the VelvobexCamera script. This class renders the markup and
    /// passes the script's callbacks on to the parent.
    /// </summary>
    public class Camera : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Sent with both the Create and the Dispose calls, so the script can tell which component
        /// instance each call refers to.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();

        /// <summary>
        /// Created once on first render and handed to the script, which is how it reaches the
        /// JSInvokable methods below.
        /// </summary>
        private DotNetObjectReference<Camera>? _this;
        private ElementReference _element;

        [Inject] IJSRuntime? JsRuntime { get; set; }
        [Parameter] public EventCallback<string> OnPhotoTaken { get; set; }
        [Parameter] public EventCallback OnCancelled { get; set; }
        [Parameter] public EventCallback<string> OnCameraDenied { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // Captures the wrapper div so the script gets a real element in which to look up the
            // selectors sent on first render.
            builder.AddElementReferenceCapture(1, value => _element = value);
            builder.AddMarkupContent(2, "<div class=\"camera-overlay\"><div class=\"row\"><div class=\"camera-video-container\"><video class=\"camera-video img-fluid\" autoplay playsinline></video>\r\n                <div class=\"camera-video-overlay\"></div></div></div>\r\n        <div class=\"row camera-gui-controls\"><button class=\"btn btn-primary camera-button camera-switch-button btn-block\" style=\"display:none;\" name=\"Switch Camera\" type=\"button\"><i class=\"far fa-repeat-alt fa-2x\"></i></button>\r\n            <button class=\"btn btn-success camera-button camera-take-button btn-block\" name=\"Take Photo\" type=\"button\"><i class=\"fas fa-camera-retro fa-2x\"></i></button></div></div>");
            builder.CloseElement();
        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                _this = DotNetObjectReference.Create(this);

                // The script finds parts of the UI by these selectors, so they must match the
                // class names in the markup above. Renaming a class on either side alone breaks
                // that lookup.
                await JsRuntime!.InvokeVoidAsync("VelvobexCamera.Create", _this, _id, _element, ".camera-overlay", ".camera-video" , ".camera-video-overlay", ".camera-take-button", ".camera-switch-button");
            }
        }

        #region Javascript Callbacks
        [JSInvokable]
        public async Task<string> PhotoTaken(string blobUrl)
        {
            await OnPhotoTaken.InvokeAsync(blobUrl);

            // The returned text goes back to the script as the result of its call, after the
            // parent handler has finished.
            return $"Photo blob received: {blobUrl}";
        }

        [JSInvokable]
        public async Task<string> Cancelled()
        {
            await OnCancelled.InvokeAsync();

            return "Photo taking cancelled.";
        }

        [JSInvokable]
        public async Task<string> CameraDenied(string error)
        {
            await OnCameraDenied.InvokeAsync(error);

            // The script's error text goes to the parent and is then returned to the script
            // unchanged.
            return error;
        }

        #endregion

        #region IAsyncDisposable

        [Inject] IJSRuntime JSRuntime { get; set; }

        public async ValueTask DisposeAsync()
        {
            // Uses the same _id given to Create, so only this instance is released in the script.
            await JsRuntime!.InvokeVoidAsync("VelvobexCamera.Dispose", _id);
        }

        #endregion
    }
}
