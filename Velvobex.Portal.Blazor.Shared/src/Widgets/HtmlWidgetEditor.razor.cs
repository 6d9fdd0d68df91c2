/*
 * Builds starter HTML templates for an HTML widget from the shape of its query's result type and
 * hands them to the widget. Each generator looks up the widget's query operation, finds the
 * metadata type whose name equals the operation's To value, and emits markup with one placeholder
 * per property of that type. The finished string goes through OnHtmlChanged, the same method that
 * receives direct edits of the HTML.
 */
using System.Text;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Widgets;

public partial class HtmlWidgetEditor : VelvobexComponentBase
{
    [Parameter] public HtmlWidget Widget { get; set; }
    [Parameter] public WidgetInstance WidgetInstance { get; set; }

    /// <summary>
    /// Both generated templates and hand edits reach the widget only through this method, so any
    /// extra handling on an HTML change belongs here.
    /// </summary>
    private async Task OnHtmlChanged(string html)
    {
        Widget.SetHtml(html);
    }

    private async Task GenerateTableHtml()
    {
        // The operation's To names its result type, and the first metadata type with exactly that
        // name supplies the columns; if none matches, the header row is left out and the data row
        // is written with no cells.
        var query = await QueryDataService.GetQueryOperation(Widget.Operation);
        var meta = await QueryDataService.GetQueryMetaData();
        var metaType = meta.Types.FirstOrDefault(t => t.Name == query.To);
        var html = new StringBuilder();
        html.AppendLine("<div class=\"table-responsive\">");
        html.AppendLine("    <table class=\"table\">");
        html.AppendLine("        <thead>");
        if (metaType != null)
        {
            html.AppendLine("                <tr>");
            foreach (var prop in metaType.Properties)
            {
                html.AppendLine($"                <th>{prop.Name}</th>");
            }

            html.AppendLine("                </tr>");
        }

        html.AppendLine("        </thead>");
        html.AppendLine("        <tbody>");
        // The loop open and close markers sit in their own table rows and use the {{-- --}} form,
        // unlike the bare {{ for }} markers of the list and card layouts; the row between them is
        // the per-record row.
        html.AppendLine("            <tr><td>{{-- for record in Results --}}</td></tr>");
        html.AppendLine("                <tr>");
        if (metaType != null)
            foreach (var prop in metaType.Properties)
            {
                // Four braces on each side of an interpolated string produce two literal braces,
                // so a property named City yields <td>{{record.City}}</td>.
                html.AppendLine($"                   <td>{{{{record.{prop.Name}}}}}</td>");
            }

        html.AppendLine("                </tr>");
        html.AppendLine("            <tr><td>{{-- end --}}</td></tr>");
        html.AppendLine("        </tbody>");
        html.AppendLine("    </table>");
        html.AppendLine("</div>");
        await OnHtmlChanged(html.ToString());
    }

    private async Task GenerateListHtml()
    {
        var query = await QueryDataService.GetQueryOperation(Widget.Operation);
        var meta = await QueryDataService.GetQueryMetaData();
        var metaType = meta.Types.FirstOrDefault(t => t.Name == query.To);
        var html = new StringBuilder();
        html.AppendLine("<div class=\"list-feed list-feed-solid  w-100\">");
        html.AppendLine("    {{ for record in Results }}");
        html.AppendLine("        <div class=\"list-feed-item border-primary-600\">");
        // The date text and link are fixed sample content, not bound to any record field; only the
        // paragraph below lists the properties, one per line.
        html.AppendLine("            <div class=\"text-muted\">1 day ago</div>");
        html.AppendLine("            <a title=\"Sample Link\" class=\"text-info\">Sample Link</a>");
        if (metaType != null)
        {
            html.AppendLine("            <p class=\"text-truncate\">");
            foreach (var prop in metaType.Properties)
            {
                html.AppendLine($"                {{{{record.{prop.Name}}}}}</br>");
            }

            html.AppendLine("            </p>");
        }

        html.AppendLine("        </div>");
        html.AppendLine("    {{ end  }}");
        html.AppendLine("</div>");
        await OnHtmlChanged(html.ToString());
    }

    private async Task GenerateCardHtml()
    {
        var query = await QueryDataService.GetQueryOperation(Widget.Operation);
        var meta = await QueryDataService.GetQueryMetaData();
        var metaType = meta.Types.FirstOrDefault(t => t.Name == query.To);
        var html = new StringBuilder();
        html.AppendLine("<div class=\"row w-100\">");
        html.AppendLine("    {{ for record in Results }}");
        html.AppendLine("    <div class=\"col-3\">");
        html.AppendLine("        <div class=\"card border-success\">");
        html.AppendLine("            <div class=\"card-header alpha-success border-success d-flex justify-content-between\"><h5 class=\"card-text mb-0\">Header</h5></div>");
        html.AppendLine("            <div class=\"card-body\">");
        if (metaType != null)
        {
            html.AppendLine("            <div class=\"row\"><div class=\"col\">");
            foreach (var prop in metaType.Properties)
            {
                // Every property gets the same heading markup with a location icon, so a type with
                // three properties yields three headings that differ only in the bound value.
                html.AppendLine($"                <h6 class=\"card-title text-truncate\"><i class=\"far fa-map-marker-alt mr-1\" title=\"Location\"></i> {{{{record.{prop.Name}}}}}</h6>");
            }

            html.AppendLine("            </div></div>");
        }

        html.AppendLine("            </div>");
        html.AppendLine("        </div>");
        html.AppendLine("    </div>");
        html.AppendLine("    {{ end  }}");
        html.AppendLine("</div>");
        await OnHtmlChanged(html.ToString());
    }
}
