/*
 * Renders a badge as a span. Colour becomes a bg- class, Title becomes the hover text and
 * ChildContent goes inside. A class attribute that the parent passes without a matching parameter
 * is captured in AdditionalAttributes and appended to the badge classes.
 */
namespace Velvobex.Portal.Blazor.Shared.Components.Displays;

using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using System;

public class StatusBadge : ComponentBase
{
    [Parameter]
    public RenderFragment ChildContent { get; set; } = null!;

    [Parameter]
    public string Colour { get; set; } = null!;

    [Parameter]
    public string Title { get; set; } = null!;

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; } = null!;

    /// <summary>
    /// Returns the parent's class attribute converted to a string, or an empty string when there
    /// are no captured attributes, no class key, or a value that converts to null or empty.
    /// </summary>
    protected string CssClass
    {
        get
        {
            if (AdditionalAttributes != null &&
                AdditionalAttributes.TryGetValue("class", out var css) &&
                !string.IsNullOrEmpty(Convert.ToString(css)))
            {
                return $"{css}";
            }
            return "";
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "span");
        // For example, Colour "success" with class "ms-2" gives "badge bg-success ms-2". Without a
        // class it gives "badge bg-success " with a trailing space. Captured attributes other than
        // class are not rendered.
        __builder.AddAttribute(1, "class", "badge bg-" + Colour + " " + CssClass);
        __builder.AddAttribute(2, "title", Title);
        __builder.AddAttribute(3, "style", "border-radius: .5875rem; font-size: .8125rem;");
        __builder.AddContent(4, ChildContent);
        __builder.CloseElement();
    }
}
