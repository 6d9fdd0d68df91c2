/*
 * Renders a link button inside the survey Label component, with its href taken from the answer
 * value. GetHref passes values without a scheme through unchanged and accepts absolute ones only
 * for http, https or mailto. Any other value falls back to DefaultHref, as does a null answer
 * value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

public class Link : ComponentBase
{
    [Parameter]
    public SurveyQuestionModel question { get; set; }
    [Parameter]
    public SurveyAnswerModel answer { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Label>(0);
        __builder.AddAttribute(1, "answer", answer);
        __builder.AddAttribute(2, "question", question);
        __builder.AddAttribute(3, "ChildContent", (RenderFragment)(__builder2 =>
        {
            __builder2.OpenElement(4, "a");
            __builder2.AddAttribute(5, "href", answer.Value != null ? GetHref(answer.Value.ToString()) : DefaultHref);
            __builder2.AddAttribute(6, "class", "btn btn-primary btn-icon");
            __builder2.AddMarkupContent(7, "<i class=\"far fa-link\"></i>");
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }

    private const string DefaultHref = "https://www.default-link.example";

    private static string GetHref(string value)
    {
        // A colon with no '/', '?' or '#' before it marks a scheme. E.g. "/surveys/1" has no colon
        // and "page?x=a:b" has '?' before its colon, so both return unchanged as relative links.
        var colon = value.IndexOf(':');
        var separator = value.IndexOfAny(new[] { '/', '?', '#' });
        if (colon < 0 || (separator >= 0 && separator < colon))
            return value;

        if (Uri.TryCreate(value, UriKind.Absolute, out var uri)
            && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeMailto))
            return value;

        return DefaultHref;
    }
}
