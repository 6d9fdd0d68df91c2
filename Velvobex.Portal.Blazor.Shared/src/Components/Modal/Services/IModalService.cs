/*
 * Contract for opening a component as a modal, named either by a generic type argument limited to
 * IComponent or by a runtime Type, with every call returning an IModalReference. Overloads differ
 * in which of title, parameters, size and options they take, and parameters come either as
 * ModalParameters or as a plain object.
 */
using System;
using Microsoft.AspNetCore.Components;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal.Services
{
	public interface IModalService
	{
		IModalReference Show<TComponent>() where TComponent : IComponent;
		IModalReference Show<TComponent>(string title) where TComponent : IComponent;
		IModalReference Show<TComponent>(string title, ModalOptions options) where TComponent : IComponent;
		IModalReference Show<TComponent>(string title, ModalParameters parameters) where TComponent : IComponent;
		IModalReference Show<TComponent>(string title, ModalParameters parameters, ModalSize size) where TComponent : IComponent;
		IModalReference Show<TComponent>(string title, ModalParameters parameters = null, ModalOptions options = null) where TComponent : IComponent;
		IModalReference Show<TComponent>(string title, object parameters = null) where TComponent : IComponent;
		IModalReference Show<TComponent>(string title, object parameters, ModalSize size) where TComponent : IComponent;
		IModalReference Show<TComponent>(string title, object parameters = null, ModalOptions options = null) where TComponent : IComponent;

		/// <summary>
		/// The Type overloads lack the IComponent constraint, so a type that is not a component is
		/// not rejected at compile time, and none of them take a ModalSize.
		/// </summary>
		IModalReference Show(Type component);
		IModalReference Show(Type component, string title);
		IModalReference Show(Type component, string title, ModalOptions options);
		IModalReference Show(Type component, string title, ModalParameters parameters);
		IModalReference Show(Type component, string title, ModalParameters parameters, ModalOptions options);
		IModalReference Show(Type component, string title, object parameters = null, ModalOptions options = null);
	}
}
