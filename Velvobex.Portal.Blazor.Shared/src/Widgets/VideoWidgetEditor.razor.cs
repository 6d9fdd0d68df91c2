/*
 * Accepts a VideoWidget and a WidgetInstance, but its render tree is empty, so it displays
 * nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Widgets;


public class VideoWidgetEditor : VelvobexComponentBase
{
    [Parameter]
    public VideoWidget Widget { get; set; }

    [Parameter]
    public WidgetInstance WidgetInstance { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
    }

    private async Task OnUrlChanged(string url)
    {
        // Forwards the URL to VideoWidget.SetUrl, which stores it in the widget's Url.
        Widget.SetUrl(url);
    }
}
