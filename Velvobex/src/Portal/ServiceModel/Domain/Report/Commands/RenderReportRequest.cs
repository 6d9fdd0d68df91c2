/*
 * Defines the POST request that asks for a report to be rendered, plus a FluentValidation
 * validator whose only rule rejects a null, empty or whitespace Type.
 */
using System;
using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Commands;

[ServiceStack.Velvobex.Authenticate, Route("/Report/RenderReportRequest", HttpMethods.Post)]
public class RenderReportRequest : UserBoundPortalCommand
{
    public string Type { get; set; }
    public string ReportId { get; set; }
    public string Parameters { get; set; }
    public bool WaitForRender { get; set; }

    /// <summary>
    /// Sets Id, declared outside this class, and takes reportId before type. WaitForRender and
    /// ExpectedVersion stay false and 0 unless set afterwards.
    /// </summary>
    public RenderReportRequest(string id, string reportId, string type, string parameters)
    {
        Id = id;
        ReportId = reportId;
        Type = type;
        Parameters = parameters;
    }

    public int ExpectedVersion { get; set; }

}

public class RenderReportRequestValidator:AbstractValidator<RenderReportRequest>
{

    public RenderReportRequestValidator()
    {
        RuleFor(r => r.Type).NotEmpty().WithName(nameof(RenderReportRequest.Type));
    }
}
