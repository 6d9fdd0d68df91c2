/*
 * Renders an HTML fragment as a Blazor widget. When an operation is set, the fragment is parsed as
 * a Scriban template and filled with query data fetched for that operation, with the inserted
 * values HTML-encoded. Without an operation, the fragment is shown as is. GetHtml and SetHtml
 * rename anchor tags to navlink tags and back, and SetHtml stores the result in Html.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel;
using Scriban;
using Scriban.Parsing;
using Scriban.Runtime;

namespace Velvobex.Portal.Blazor.Shared.Widgets
{
    public class HtmlWidget : VelvobexWidgetBase<HtmlWidgetEditor>, IWidget
    {
        /// <summary>
        /// Holds the output of the last parameter pass; BuildRenderTree emits it as raw markup, so
        /// it is not encoded again.
        /// </summary>
        private string HtmlContents { get; set; }

        public override bool SupportQuery => true;

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddContent(1, (MarkupString)HtmlContents);
            __builder.CloseElement();
        }

        [Parameter]
        public string Html { get; set; }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            if (!string.IsNullOrWhiteSpace(Operation))
            {
                var queryData = await QueryDataService.GetQueryData(Operation);

                var html = Html;
                if (!string.IsNullOrWhiteSpace(html))
                {
                    // Unwraps a directive written as a table row: "<tr><td>{{-- x --}}</td></tr>"
                    // becomes "{{ x }}" once the next line strips the closing part.
                    html = Regex.Replace(html, @"\s*<tr>\s*<td>\s*{{--", "{{", RegexOptions.None, TimeSpan.FromSeconds(5));
                    html = Regex.Replace(html, @"--}}\s*</td>\s*</tr>\s*", "}}", RegexOptions.None, TimeSpan.FromSeconds(5));
                }

                // On parse errors, the output is the error messages joined by <br/>.
                var templ = Template.Parse(html);
                if (templ.HasErrors)
                {
                    HtmlContents = string.Join("<br/>", templ.Messages.Select(m => m.Message));
                    return;
                }

                // The records' values are inserted HTML-encoded; the template's own markup stays.
                var context = new HtmlEncodingContext();
                var globals = new ScriptObject();
                // Exposes the query data's members as template globals by name.
                globals.Import(queryData);
                context.PushGlobal(globals);
                HtmlContents = templ.Render(context);

            }
            else
                HtmlContents = Html;

        }

        public string GetHtml(string html)
        {
            if (!string.IsNullOrWhiteSpace(html))
            {
                // Keeps the attributes and skips over quoted values, so a > inside quotes does not
                // end the tag; for example, <a href="x">go</a> becomes <navlink
                // href="x">go</navlink>.
                html = Regex.Replace(html, @"<(/?)a((?:[^>""']|""[^""]*""|'[^']*')*)>", "<$1navlink$2>", RegexOptions.None, TimeSpan.FromSeconds(5));
                html = Regex.Replace(html, @"<(/?)/a((?:[^>""']|""[^""]*""|'[^']*')*)>", "<$1/navlink$2>", RegexOptions.None, TimeSpan.FromSeconds(5));
            }
            return html;
        }

        public void SetHtml(string html)
        {
            if (!string.IsNullOrWhiteSpace(html))
            {
                // Reverses GetHtml's renaming, so Html holds ordinary anchors.
                html = Regex.Replace(html, @"<(/?)navlink((?:[^>""']|""[^""]*""|'[^']*')*)>", "<$1a$2>", RegexOptions.None, TimeSpan.FromSeconds(5));
                html = Regex.Replace(html, @"<(/?)/navlink((?:[^>""']|""[^""]*""|'[^']*')*)>", "<$1/a$2>", RegexOptions.None, TimeSpan.FromSeconds(5));
            }
            Html = html;
        }

        /// <summary>Writes each value that a template inserts HTML-encoded.</summary>
        private class HtmlEncodingContext : TemplateContext
        {
            /// <summary>
            /// Null stays null; for example, "&lt;b&gt;" is written as "&amp;lt;b&amp;gt;".
            /// </summary>
            public override TemplateContext Write(SourceSpan span, object textAsObject) =>
                base.Write(span, textAsObject == null ? null : WebUtility.HtmlEncode(ObjectToString(textAsObject)));
        }
    }
}
