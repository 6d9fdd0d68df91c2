/*
 * Request DTOs and validators for creating or updating a project and for deleting one, both posted
 * by authenticated callers in one of four roles. Create/update carries a name, a code and a data
 * group id. Its validator also requires the inherited Id, and delete needs only ProjectId.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.ServiceModel.Extensions;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack.Velvobex;
using ServiceStack;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    [Route("/Project/CreateUpdateProject", "POST")]
    [Authenticate]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class CreateUpdateProject : UserBoundPortalCommand
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public Guid DataGroupId { get; set; }
    }

    public class CreateUpdateProjectValidator : AbstractValidator<CreateUpdateProject>
    {
        public CreateUpdateProjectValidator()
        {
            // Id comes from the base command and is required even for creation, so the client must
            // supply the new project's id.
            RuleFor(r => r.Id).NotEmpty().WithName("Id");
            RuleFor(r => r.Name).NotEmpty().WithName("Name");
            RuleFor(r => r.Code).NotEmpty().WithName("Code");

            // Name and code are capped at 256 characters, so a 257-character code fails.
            RuleFor(r => r.Name).MaximumLength(256).WithName("Name");
            RuleFor(r => r.Code).MaximumLength(256).WithName("Code");
        }
    }

    [Authenticate]
    [Route("/Project/DeleteProject", "POST")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class DeleteProject : UserBoundPortalCommand
    {
        public string ProjectId { get; set; }
    }

    public class DeleteProjectValidator : AbstractValidator<DeleteProject>
    {
        public DeleteProjectValidator()
        {
            RuleFor(r => r.ProjectId).NotEmpty().WithName("ProjectId");
        }
    }
}
