/*
 * Renders a WidgetEditor for a VelvobexWidgetBase with empty editing and preview fragments, so the
 * editor frame adds no fields and no preview of its own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

public class VelvobexWidgetBaseEditor : VelvobexComponentBase
{
    [Parameter]
    public VelvobexWidgetBase Widget { get; set; }


    [Parameter]
    public WidgetInstance WidgetInstance { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<WidgetEditor<VelvobexWidgetBase>>(0);
        __builder.AddAttribute(1, "Widget", (IWidget)Widget);
        __builder.AddAttribute(2, "WidgetInstance", WidgetInstance);
        // Both fragments are empty lambdas. Whatever WidgetEditor draws around them, they add no
        // frames.
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 => { }));
        __builder.AddAttribute(4, "PreviewContent", (RenderFragment)(__builder2 => { }));
        __builder.CloseComponent();
    }
}
