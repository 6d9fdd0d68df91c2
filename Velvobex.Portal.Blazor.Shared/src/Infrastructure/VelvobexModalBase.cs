/*
 * Base for components rendered inside a modal, which receive the hosting ModalInstance as a
 * cascading parameter.
 */
using Microsoft.AspNetCore.Components;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure
{
    public abstract class VelvobexModalBase : VelvobexComponentBase
    {
        [CascadingParameter]
        protected Components.Modal.ModalInstance ModalInstance { get; set; }
    }
}
