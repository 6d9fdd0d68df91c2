/*
 * Base for dialog content shown inside a modal. The hosting modal supplies its ModalInstance as a
 * cascading value, and Close asks that instance to close.
 */
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

using Velvobex.Portal.Blazor.Shared.Components.Modal;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure
{
    public class ModalDialogBase : VelvobexComponentBase
    {
        [Inject]
        protected NavigationManager NavigationManager { get; set; }

        [CascadingParameter]
        protected ModalInstance ModalInstance { get; set; }

        /// <summary>
        /// Without an enclosing modal to cascade it, ModalInstance stays null when this is called.
        /// </summary>
        public async Task Close()
        {
            await this.ModalInstance.CloseAsync();
        }
    }
}
