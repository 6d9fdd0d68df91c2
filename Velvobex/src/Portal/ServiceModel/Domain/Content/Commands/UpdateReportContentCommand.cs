/*
 * POST at /Content/ByType/Report/{id} adding a Guid resource id. Its validator keeps the base name
 * and URL rules and rejects Guid.Empty, reported under the label "Report ID".
 */
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;
using FluentValidation;

using System;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Portal Designer")]
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Content/ByType/Report/{id}", "POST")]
    public class UpdateReportContentCommand : UpdateContentCommand
    {
        public Guid ResourceId { get; set; }
    }

    public class UpdateReportContentCommandValidator : UpdateContentCommandValidator<UpdateReportContentCommand>
    {
        public UpdateReportContentCommandValidator()
        {
            RuleFor(v => v.ResourceId).NotEqual(Guid.Empty).WithName("Report ID");
        }
    }
}
