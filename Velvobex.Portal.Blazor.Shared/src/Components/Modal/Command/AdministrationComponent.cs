/*
 * Base class for content hosted by AdministrationModal. The modal calls OnSave from its save
 * button and OnClose before closing, and it sets both cascading properties directly when it
 * captures the component.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal.Command
{ 
    public class AdministrationComponent : VelvobexComponentBase
    {        
        [CascadingParameter]
        public AdministrationModal AdministrationModal { get; set; }        

        [CascadingParameter]
        public Blazor.Shared.Extensions.WebServiceValidator WebServiceValidator { get; set; }

        public virtual async Task OnSave()
        {
        }

        /// <summary>
        /// Returning false keeps the modal open, while the default of true lets it close.
        /// </summary>
        public virtual Task<bool> OnClose()
        { 
            return Task.FromResult(true);
        }
        
    } 
}
