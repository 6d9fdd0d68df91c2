using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.ServiceModel.Attributes;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure
{
    public abstract partial class VelvobexComponentBase
    {
        /// <summary>The modal marked [ModelModal] for TModel in Assemblies, or null.</summary>
        private Type ModelModalType<TModel>() =>
            Assemblies?.SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.GetCustomAttributes<ModelModalAttribute>().Any(m => m.ModelType == typeof(TModel)));

        /// <summary>Opens the modal of one TModel (the component marked [ModelModal] for it) with its Id.</summary>
        protected void ShowModelModal<TModel>(string id)
        {
            var modal = ModelModalType<TModel>()
                ?? throw new InvalidOperationException($"No modal is marked [ModelModal(typeof({typeof(TModel).Name}))]");
            var attribute = modal.GetCustomAttribute<ModalAttribute>();
            var parameters = new ModalParameters();
            parameters.Add("Id", id);
            Modal.Show(modal, attribute?.Name ?? modal.Name, parameters,
                new ModalOptions { Size = attribute?.Size ?? ModalSize.Large });
        }

        /// <summary>
        /// A label that opens the modal of the TModel with this id when the user may open it;
        /// otherwise the plain label.
        /// </summary>
        protected RenderFragment ModelModalLink<TModel>(string label, string id)
        {
            var modal = ModelModalType<TModel>();
            var attribute = modal?.GetCustomAttribute<ModalAttribute>();
            var allowed = modal != null && !string.IsNullOrWhiteSpace(id)
                && (attribute == null || UserHasPermission(attribute.RequireAuthentication, attribute.Roles));

            return builder =>
            {
                if (!allowed)
                {
                    builder.AddContent(0, label);
                    return;
                }
                builder.OpenElement(1, "a");
                builder.AddAttribute(2, "href", "javascript:void(0)");
                builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowModelModal<TModel>(id)));
                builder.AddContent(4, label);
                builder.CloseElement();
            };
        }
    }
}
