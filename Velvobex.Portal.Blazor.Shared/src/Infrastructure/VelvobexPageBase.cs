/*
 * Base for pages. It takes a ContentId parameter and a CascadingEditor supplied by an enclosing
 * cascading value.
 */
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Microsoft.AspNetCore.Components;

using ServiceStack.Text;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure
{
    [RuntimeSerializable]
    public abstract class VelvobexPageBase : VelvobexComponentBase
    {
        [Parameter]
        public string ContentId { get; set; }

        [CascadingParameter]
        public CascadingEditor Editor { get; set; }
    }
}
