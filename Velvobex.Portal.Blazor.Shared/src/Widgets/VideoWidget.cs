/*
 * Renders an autoplaying video with controls, centred at 75 % width, with Url as its single mp4
 * source; the text inside shows only in browsers without video support.
 */
using Microsoft.AspNetCore.Components;
using System;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

public class VideoWidget : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.OpenElement(1, "video");
        __builder.AddAttribute(2, "class", "mx-auto d-block w-75");
        // Attributes added without a value are boolean attributes, which switch on the player
        // controls and autoplay.
        __builder.AddAttribute(3, "controls");
        __builder.AddAttribute(4, "autoplay");
        __builder.OpenElement(5, "source");
        __builder.AddAttribute(6, "src", Url);
        __builder.AddAttribute(7, "type", "video/mp4");
        __builder.CloseElement();
        __builder.AddMarkupContent(8, "\r\n        Sorry, your browser doesn\'t support embedded videos.\r\n    ");
        __builder.CloseElement();
        __builder.CloseElement();
    }
    [Parameter]
    public string? Url { get; set; }


    /// <summary>
    /// Assigns Url directly; the new source appears only when this component renders again.
    /// </summary>
    public void SetUrl(String url)
    {
        Url = url;
    }
}
