/*
 * Base for layouts that receive the page content as the Body render fragment. BodyPropertyName
 * holds that parameter's name for use within the assembly.
 */
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure
{
    public abstract class VelvobexLayoutComponentBase : VelvobexComponentBase
    {
        internal const string BodyPropertyName = "Body";

        [Parameter]
        public RenderFragment Body { get; set; }

        public override Task SetParametersAsync(ParameterView parameters)
        {
            return base.SetParametersAsync(parameters);
        }
    }
}
