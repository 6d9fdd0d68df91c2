/*
 * Shows a link answer in read-only form through Label, with a button-styled anchor as the
 * right-hand content. Only answer and question are passed down; Label's cascading values come from
 * its own ancestors.
 */
using System;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly
{
    public class Link : ComponentBase
    {
        [Parameter]
        public SurveyQuestionModel question { get; set; }
        [Parameter]
        public SurveyAnswerModel answer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Label>(0);
            builder.AddAttribute(1, "answer", answer);
            builder.AddAttribute(2, "question", question);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)((RenderTreeBuilder childBuilder) =>
            {
                childBuilder.OpenElement(4, "a");
                childBuilder.AddAttribute(5, "href", GetHref());
                childBuilder.AddAttribute(6, "class", "btn btn-primary btn-icon");
                childBuilder.AddMarkupContent(7, "<i class=\"far fa-link\"></i>");
                childBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        private string GetHref()
        {
            // Any value that is null, relative or not an absolute http or https URI falls back to
            // this fixed link. For example, a "javascript:" or "ftp:" value never becomes the
            // href.
            const string defaultLink = "https://www.default-link.example";
            if (answer.Value == null) return defaultLink;

            var value = answer.Value.ToString().Trim();
            if (Uri.TryCreate(value, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // AbsoluteUri returns the parsed and normalised form rather than the raw trimmed
                // text.
                return uri.AbsoluteUri;
            }

            return defaultLink;
        }
    }
}
