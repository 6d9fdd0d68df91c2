/*
 * Editor for the iframe widget, which passes each changed URL value straight to the widget
 * instance it receives as a parameter.
 */
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Microsoft.AspNetCore.Components;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

public partial class IFrameWidgetEditor : VelvobexComponentBase
{
    [Parameter] public IFrameWidget Widget { get; set; }
    [Parameter] public WidgetInstance WidgetInstance { get; set; }

    private async Task OnUrlChanged(string url)
    {
        Widget.SetUrl(url);
    }
}
