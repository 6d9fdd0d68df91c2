/*
 * Contract for adding and removing dynamically created components, plus element helpers for
 * bounds, scrolling, making one element track another, blur callbacks and focus.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Velvobex.Portal.Blazor.Shared.Components.RootComponent.Services
{
	public interface IRootComponentService
	{
		/// <summary>
		/// The RenderFragment returned here is the handle RemoveComponent takes back.
		/// </summary>
		Task<RenderFragment> AddComponent(Type component, object parameters);
		Task RemoveComponent(RenderFragment component);

		Task<BoundingClientRect> GetBounds(ElementReference element);
		Task Scroll(ElementReference element, double position);
		Task Track(ElementReference target, ElementReference follower, double offsetX, double offsetY);
		/// <summary>
		/// A DotNetObjectReference lets JavaScript call back into the .NET object of type T.
		/// </summary>
		Task OnBlur<T>(ElementReference element, DotNetObjectReference<T> reference) where T : class;
		Task Focus(ElementReference element);
	}
}
