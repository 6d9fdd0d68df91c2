/*
 * Links callers to the hosting RootComponent: AddComponent and RemoveComponent only raise internal
 * events that RootComponent subscribes to, while the remaining methods forward their arguments to
 * functions under window.VelvobexComponent through IJSRuntime.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.RootComponent.Services
{
    public class RootComponentService : IRootComponentService
    {
        private readonly IJSRuntime runtime;

        internal event Func<Type, object, Task<RenderFragment>> OnInstanceAdded;
        internal event Func<RenderFragment, Task> OnInstanceRemoved;

        public RootComponentService(IJSRuntime runtime)
        {
            this.runtime = runtime;
        }

        /// <summary>
        /// With no subscriber the event is null and the call throws NullReferenceException; with
        /// several subscribers only the last handler's task is returned.
        /// </summary>
        public Task<RenderFragment> AddComponent(Type component, object parameters) => OnInstanceAdded(component, parameters);
        public Task RemoveComponent(RenderFragment component) => OnInstanceRemoved(component);
        public async Task<BoundingClientRect> GetBounds(ElementReference element)
        {
            // Needs window.VelvobexComponent.GetBounds defined in the page. Its result is
            // deserialized into BoundingClientRect by property name.
            return await runtime.InvokeAsync<BoundingClientRect>("window.VelvobexComponent.GetBounds", element);
        }

        public async Task Scroll(ElementReference element, double position)
        {
            await runtime.InvokeVoidAsync("window.VelvobexComponent.Scroll", element, position);
        }

        /// <summary>
        /// The reference lets the script call back into the T instance; this method does not
        /// dispose it.
        /// </summary>
        public async Task OnBlur<T>(ElementReference element, DotNetObjectReference<T> reference) where T : class
        {
            await runtime.InvokeVoidAsync("window.VelvobexComponent.OnBlur", element, reference);
        }

        public async Task Focus(ElementReference element)
        {
            await runtime.InvokeVoidAsync("window.VelvobexComponent.Focus", element);
        }

        public async Task Track(ElementReference target, ElementReference follower, double offsetX, double offsetY)
        {
            await runtime.InvokeVoidAsync("window.VelvobexComponent.Track", target, follower, offsetX, offsetY);
        }
    }
}
