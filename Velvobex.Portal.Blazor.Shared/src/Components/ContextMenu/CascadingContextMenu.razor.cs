/*
 * Hosts a single floating context menu above its child content. It subscribes to the context menu
 * service's show and hide events, stores the requested menu and re-renders. The menu is drawn as
 * an absolutely positioned, focusable div holding the requested component. After the first render,
 * and after later renders once that div is captured, it registers a blur hook through the root
 * component service and focuses the div. A call to OnJQueryBlur or a hide request from the service
 * clears the menu.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components.ContextMenu.Models;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Services;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent.Services;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.ContextMenu
{
    public class CascadingContextMenu : ComponentBase
    {
        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IRootComponentService RootComponentService { get; set; }

        [Inject]
        private IContextMenuService ContextMenuService { get; set; }


        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Handed to the root component service so that script code can call OnBlur on this
        /// instance.
        /// </summary>
        private DotNetObjectReference<CascadingContextMenu> _this;
        private Models.ContextMenu contextMenu = null;
        private ElementReference element;
        private bool render = true;


        protected override Task OnInitializedAsync()
        {
            _this = DotNetObjectReference.Create(this);
            ContextMenuService.OnShowContextMenu += OnShowContextMenu;
            ContextMenuService.OnHideMenu += HideMenu;

            return base.OnInitializedAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (contextMenu != null)
                builder.AddContent(0, RenderChildContent());

            builder.AddContent(1, ChildContent);
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Any exception from the blur registration or from focusing is swallowed, so a failed
            // focus does not interrupt rendering.
            if (firstRender || render)
            {
                try
                {
                    await RootComponentService.OnBlur<CascadingContextMenu>(element, _this);
                    await element.FocusAsync();
                }
                catch(Exception)
                {
                    
                }
            }
            base.OnAfterRender(firstRender);
        }

        private void OnShowContextMenu(Models.ContextMenu menu)
        {
            contextMenu = menu;
            StateHasChanged();
        }

        private RenderFragment RenderChildContent()
        {
            if (contextMenu == null)
                return null;

            // Sequence numbers are counted rather than fixed. With two parameters, tabindex gets
            // 1, style 2, the capture 3, the component 4, and the parameters 5 and 6.
            int index = 1;
            return builder =>
            {
                builder.OpenElement(0, "div");
                // tabindex makes the div focusable, which FocusAsync and the blur hook depend on.
                builder.AddAttribute(index++, "tabindex", "0");
                builder.AddAttribute(index++, "style", $"position: absolute; z-index: 1001; top: {contextMenu.Y}px; left: {contextMenu.X}px;");
                // Stores the menu div for OnAfterRenderAsync and sets render so that the focus
                // step runs.
                builder.AddElementReferenceCapture(index++, e => {
                    element = e;
                    render = true;
                });
                builder.OpenComponent(index++, contextMenu.Content);
                foreach (var parameter in contextMenu.Parameters)
                    builder.AddAttribute(index++, parameter.Key, parameter.Value);
                builder.CloseComponent();
                builder.CloseElement();
            };
        }

        [JSInvokable("OnJQueryBlur")]
        public async void OnBlur()
        {
            HideMenu();
        }

        private void HideMenu()
        {
            contextMenu = null;
            StateHasChanged();
        }
    }
}
