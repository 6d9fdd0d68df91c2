using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ServiceStack;
using Microsoft.Extensions.DependencyInjection;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal.Services
{

    /// <summary>
    /// Only raises events; the host that subscribes to OnModalInstanceAdded and
    /// OnModalCloseRequested does the actual rendering and closing. With no subscriber, Show
    /// returns a reference that is never displayed.
    /// </summary>
    public class ModalService : IModalService
    {
        #region Events
        internal event Action<ModalReference> OnModalInstanceAdded;
        internal event Action<ModalReference, ModalResult> OnModalCloseRequested;
        #endregion

        public IModalReference Show<T>() where T : IComponent
        {
            return Show<T>(string.Empty, new ModalParameters(), new ModalOptions());
        }

        public IModalReference Show<T>(string title) where T : IComponent
        {
            return Show<T>(title, new ModalParameters(), new ModalOptions());
        }

        public IModalReference Show<T>(string title, ModalOptions options) where T : IComponent
        {
            return Show<T>(title, new ModalParameters(), options);
        }

        public IModalReference Show<T>(string title, ModalParameters parameters) where T : IComponent
        {
            return Show<T>(title, parameters, new ModalOptions());
        }

        public IModalReference Show<T>(string title, ModalParameters parameters, ModalSize size) where T : IComponent
        {
            return Show<T>(title, parameters, new ModalOptions { Size = size });
        }

        public IModalReference Show<T>(string title, ModalParameters parameters, ModalOptions options) where T : IComponent
        {
            return Show(typeof(T), title, parameters, options);
        }

        public IModalReference Show(Type contentComponent)
        {
            return Show(contentComponent, string.Empty, new ModalParameters(), new ModalOptions());
        }

        public IModalReference Show(Type contentComponent, string title)
        {
            return Show(contentComponent, title, new ModalParameters(), new ModalOptions());
        }

        public IModalReference Show(Type contentComponent, string title, ModalOptions options)
        {
            return Show(contentComponent, title, new ModalParameters(), options);
        }

        public IModalReference Show(Type contentComponent, string title, ModalParameters parameters)
        {
            return Show(contentComponent, title, parameters, new ModalOptions());
        }

        #region Main Class Show

        /// <summary>
        /// Call this to show a new Modal.
        /// </summary>
        /// <param name="contentComponent">Type of the Content Component to render inside the modal</param>
        /// <param name="title">Title of the modal</param>
        /// <param name="parameters">Parameters for ContentComponent</param>
        /// <param name="options">ModalOptions for this instance</param>
        /// <returns>Reference object of the modal</returns>
        public IModalReference Show(Type contentComponent, string title, ModalParameters parameters, ModalOptions options)
        {
            // Checked up front so a non-component type fails immediately instead of at render
            // time. A null contentComponent is not caught here.
            if (!(typeof(IComponent)).IsAssignableFrom(contentComponent))
            {
                throw new ArgumentException(contentComponent.FullName + " must be a Blazor Component");
            }

            // The new Guid is the instance's identity, passed both to ModalInstance and to the
            // reference, so close requests can be matched to it.
            var modalInstanceId = Guid.NewGuid();
            // Declared before the lambdas so the reference-capture closure can see it; it is
            // assigned further down, before any render can run the capture.
            ModalReference modalReference = null;

            RenderFragment modalContent = builder =>
            {
                // Sequence numbers here are counted at runtime rather than fixed. This works only
                // because the parameter set for one fragment does not change between renders.
                int i = 0;
                builder.OpenComponent(i++, contentComponent);

                // Each entry becomes a component parameter by name, so every key must match a
                // [Parameter] on the content component or rendering will throw.
                foreach (KeyValuePair<string, object> parameter in parameters._parameters)
                {
                    builder.AddAttribute(i++, parameter.Key, parameter.Value);
                }

                builder.CloseComponent();
            };
            RenderFragment modalComponent = builder =>
            {
                builder.OpenComponent<ModalInstance>(0);
                builder.AddAttribute(1, nameof(ModalInstance.Options), options);
                builder.AddAttribute(2, nameof(ModalInstance.Title), title);
                builder.AddAttribute(3, nameof(ModalInstance.Content), modalContent);
                builder.AddAttribute(4, nameof(ModalInstance.Id), modalInstanceId);
                // Runs when ModalInstance is created, wiring the instance and the reference to
                // each other so either side can close the other.
                builder.AddComponentReferenceCapture(5, compRef =>
                {
                    ((ModalInstance)compRef).ModalReference = modalReference;
                    modalReference.ModalInstanceRef = (ModalInstance)compRef;
                });
                builder.CloseComponent();
            };

            // Created after both fragments, which capture it by closure; it must exist before
            // OnModalInstanceAdded lets anyone render modalComponent.
            modalReference = new ModalReference(modalInstanceId, modalComponent, this);
            this.OnModalInstanceAdded?.Invoke(modalReference);
            return modalReference;
        }
        #endregion


        /// <summary>
        /// Show a new Modal with the desired Blazor Component.
        /// </summary>
        /// <typeparam name="TComponent">Type of Component</typeparam>
        /// <param name="title">Title of the modal</param>
        /// <param name="parameters">Parameters for component.</param>
        /// <returns>Reference object of the modal</returns>
        public IModalReference Show<TComponent>(string title, object parameters) where TComponent : IComponent
        {
            return Show<TComponent>(title, parameters, new ModalOptions());
        }

        /// <summary>
        /// Show a new Modal with the desired Blazor Component.
        /// </summary>
        /// <typeparam name="TComponent">Type of Component</typeparam>
        /// <param name="title">Title of the modal</param>
        /// <param name="parameters">Parameters for component.</param>
        /// <param name="size">Size of modal.</param>
        /// <returns>Reference object of the modal</returns>
        public IModalReference Show<TComponent>(string title, object parameters, ModalSize size) where TComponent : IComponent
        {
            return Show<TComponent>(title, parameters, new ModalOptions { Size = size });
        }

        /// <summary>
        /// Show a new Modal with the desired Blazor Component.
        /// </summary>
        /// <typeparam name="TComponent">Type of Component</typeparam>
        /// <param name="title">Title of the modal</param>
        /// <param name="parameters">Parameters for component.</param>
        /// <param name="options">Modal options for this instance</param>
        /// <returns>Reference object of the modal</returns>
        public IModalReference Show<TComponent>(string title, object parameters, ModalOptions options) where TComponent : IComponent
        {
            // A null anonymous object gives an empty parameter set instead of failing.
            var modalParameters = new ModalParameters();
            if (parameters != null)
            {
                modalParameters.FromInstance(parameters);
            }

            return Show<TComponent>(title, modalParameters, options);
        }

        /// <summary>
        /// Show a new Modal with the desired Blazor Component.
        /// </summary>
        /// <param name="component">Type of Component</param>
        /// <param name="title">Title of the modal</param>
        /// <param name="parameters">Parameters for component.</param>
        /// <param name="options">Modal options for this instance</param>
        /// <returns>Reference object of the modal</returns>
        public IModalReference Show(Type component, string title, object parameters = null, ModalOptions options = null)
        {
            var modalParameters = new ModalParameters();
            if (parameters != null)
            {
                modalParameters.FromInstance(parameters);
            }

            // options may be null here, and it is passed on to ModalInstance unchanged.
            return Show(component, title, modalParameters, options);
        }

        internal void Close(ModalReference modal)
        {
            // A plain close counts as success with null data, which is distinct from Cancel.
            Close(modal, ModalResult.Ok<object>(null));
        }

        internal void Close(ModalReference modal, ModalResult result)
        {
            this.OnModalCloseRequested?.Invoke(modal, result);
        }
    }
}
