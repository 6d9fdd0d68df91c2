/*
 * An iframe widget with no data query, whose URL is a parameter that the editor can overwrite
 * through SetUrl.
 */
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

public partial class IFrameWidget : VelvobexWidgetBase<IFrameWidgetEditor>
{
    [Parameter] public string Url { get; set; }

    public override bool SupportQuery => false;

    public void SetUrl(string url)
    {
        Url = url;
    }
}
