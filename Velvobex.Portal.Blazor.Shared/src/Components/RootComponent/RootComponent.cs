/*
 * Hosts components added at runtime through a cascaded service. The service raises events, and
 * this component turns each request into a render fragment, keeps it in a list and re-renders. It
 * subscribes in OnInitialized, so adding through the service needs an initialized instance first.
 * Removal uses the fragment returned from adding. The whole list renders inside a cascading value
 * carrying this component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent.Services;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.RootComponent
{
    /// <summary>
    /// A component that can be added to the UI anywhere an arbitrary component is desired.
    /// </summary>
    public class RootComponent : ComponentBase
    {
        [Inject] NavigationManager NavigationManager { get; set; }
        [Inject] IJSRuntime JSRuntime { get; set; }
        [CascadingParameter] IRootComponentService CascadedRootComponentService { get; set; }
        private readonly List<RenderFragment> components = new();
        public List<RenderFragment> Components { get => components; }

        protected override void OnInitialized()
        {
            // The service must be cascaded from an ancestor and must be the concrete
            // RootComponentService, since subscription casts to it.
            if (CascadedRootComponentService == null)
            {
                throw new InvalidOperationException($"{this.GetType()} requires a cascading parameter " +
                    $"of type {nameof(IRootComponentService)}.");
            }

            ((Services.RootComponentService)CascadedRootComponentService).OnInstanceAdded += RootComponent_OnInstanceAddedAsync;
            ((Services.RootComponentService)CascadedRootComponentService).OnInstanceRemoved += RootComponent_OnInstanceRemovedAsync;
        }

        /// <summary>
        /// Matches by reference, so only the exact fragment returned when adding is removed; an
        /// unknown fragment is ignored but still causes a re-render.
        /// </summary>
        private async Task RootComponent_OnInstanceRemovedAsync(RenderFragment obj)
        {
            if (Components.Contains(obj)) Components.Remove(obj);

            await InvokeAsync(StateHasChanged);
        }

        private async Task<RenderFragment> RootComponent_OnInstanceAddedAsync(Type obj, object parameters)
        {
            // The key keeps each hosted component's instance when an earlier one is removed.
            var key = new object();
            RenderFragment modalContent = new RenderFragment(builder =>
            {
                builder.OpenComponent(0, obj);
                builder.SetKey(key);
                // The lambda runs at each render, so property values are read then, not when
                // added; each public property becomes a parameter of the same name, and a null
                // parameters object throws here.
                foreach (PropertyInfo property in parameters.GetType().GetProperties())
                {
                    builder.AddAttribute(1, property.Name, property.GetValue(parameters));
                }
                builder.CloseComponent();
            });

            Components.Add(modalContent);

            await InvokeAsync(StateHasChanged);

            return modalContent;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<RootComponent>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", new RenderFragment(childBuilder =>
            {
                foreach (RenderFragment component in Components)
                {
                    childBuilder.AddContent(3, component);
                }
            }));
            builder.CloseComponent();
        }
    }
}
