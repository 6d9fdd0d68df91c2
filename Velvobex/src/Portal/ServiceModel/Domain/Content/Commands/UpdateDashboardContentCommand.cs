/*
 * POST at /Content/ByType/Dashboard/{id} adding a Guid resource id. Its validator runs the
 * inherited name and URL rules and then rejects Guid.Empty, which is reported under the label
 * "Dashboard ID".
 */
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;
using FluentValidation;

using System;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Portal Designer")]
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Content/ByType/Dashboard/{id}", "POST")]
    public class UpdateDashboardContentCommand : UpdateContentCommand
    {
        public Guid ResourceId { get; set; }
    }

    public class UpdateDashboardContentCommandValidator : UpdateContentCommandValidator<UpdateDashboardContentCommand>
    {
        public UpdateDashboardContentCommandValidator()
        {
            RuleFor(v => v.ResourceId).NotEqual(Guid.Empty).WithName("Dashboard ID");
        }
    }
}
