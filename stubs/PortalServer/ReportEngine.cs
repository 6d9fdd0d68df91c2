// Part of the stand-in for the portal's API server: the report engine. It renders plainly, and its
// output says so at its top: a one-page PDF naming the report and the parameter values it was asked
// with. Each render is kept (ReportRender) and served by GetRenderedReport; its end is published as
// ReportRendering on the event-stream channel named by the render's id. Other areas render through
// ReportEngine.Render (a stored report) or ReportEngine.Pdf (a title and lines of their own).
using System.Text;
using Microsoft.AspNetCore.WebUtilities;
using Velvobex.Portal.ServiceModel.Domain.Report;
using Velvobex.Portal.ServiceModel.Domain.Report.Commands;
using Velvobex.Portal.ServiceModel.Domain.Report.Events;
using Velvobex.Portal.ServiceModel.Domain.Report.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;

namespace Velvobex.PortalServer;

public class ReportEngine(Store store) : IHandler
{
    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            // Answered here, so that no command rule copies its Type ("pdf") onto the report.
            case RenderReportRequest render:
                Render(store, render.Id, render.ReportId, render.Parameters);
                return true;
            case GetRenderedReport rendered:
                var output = store.Stored(typeof(ReportRender)).Cast<ReportRender>().LastOrDefault(r => r.CacheKey == rendered.Id)
                    ?? throw new ApiError(404, "NotFound", $"No report was rendered as {rendered.Id}.");
                answer = new FileAnswer(output.Output, output.MimeType, output.FileName);
                return true;
        }
        return false;
    }

    /// <summary>
    /// Renders the stored report (a resource) with the parameters ("A=x&amp;B=y", a leading "?" allowed),
    /// keeps the PDF under renderId and publishes on the channel renderId that it is Complete, or
    /// Failed where no report has that id.
    /// </summary>
    public static ReportRender Render(Store store, string renderId, string reportId, string parameters)
    {
        if (store.Find(typeof(ResourceModel), reportId) is not ResourceModel report)
        {
            store.Events.Publish(renderId, new ReportRendering(renderId, "Failed", 0, $"No report has the id {reportId}."));
            return null;
        }
        var values = QueryHelpers.ParseQuery(parameters ?? "").Select(p => $"{p.Key}: {p.Value}");
        var output = new ReportRender
        {
            CacheKey = renderId, Format = "pdf", MimeType = "application/pdf", FileName = report.Name + ".pdf",
            Output = Pdf(report.Name, values.DefaultIfEmpty("(no parameter values)")), Expiry = DateTime.UtcNow.AddHours(1),
        };
        store.Add(output);
        store.Events.Publish(renderId, new ReportRendering(renderId, "Complete", 100, null));
        return output;
    }

    /// <summary>A one-page PDF: a line saying it is the stand-in's plain rendering, the title, then the lines.</summary>
    public static byte[] Pdf(string title, IEnumerable<string> lines)
    {
        // Text the PDF's Latin-1 font can show, with its string delimiters escaped.
        static string Text(string s) => new string((s ?? "").Select(c => c > 255 || char.IsControl(c) ? '?' : c).ToArray())
            .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

        var content = new StringBuilder("BT /F1 9 Tf 50 800 Td (Rendered plainly by the stand-in report engine.) Tj")
            .Append($" /F1 18 Tf 0 -30 Td ({Text(title)}) Tj /F1 11 Tf 0 -10 Td");
        foreach (var line in lines)
            content.Append($" 0 -16 Td ({Text(line)}) Tj");
        content.Append(" ET");

        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>",
            "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new List<int>();
        for (var i = 0; i < objects.Length; i++)
        {
            offsets.Add(pdf.Length);
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = pdf.Length;
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var offset in offsets)
            pdf.Append($"{offset:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.Latin1.GetBytes(pdf.ToString());
    }
}
