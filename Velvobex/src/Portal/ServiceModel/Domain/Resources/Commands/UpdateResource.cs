/*
 * A command that updates a resource's name, configuration and role assignments by the inherited
 * Id, open to the same four roles as creation.
 */
using FluentValidation;

using ServiceStack;
using ServiceStack.Velvobex;

using FrameworkTypes = Velvobex.Portal.ServiceModel.Types;

using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;

using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Resources.Commands
{

    [Route("/Resource/UpdateResource", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator")]
    [Authenticate]
    public class UpdateResource : FrameworkTypes.UserBoundPortalCommand 
    {
        public string? Name { get; set; }
        public ResourceConfigModel? Config { get; set; }
        public List<RoleModel>? RolesToAssign { get; set; }
        public List<RoleModel>? RolesToUnassign { get; set; }
    }

    public class UpdateResourceValidator : AbstractValidator<UpdateResource>
    {
        public UpdateResourceValidator()
        {
            RuleFor(r => r.Id).NotEmpty().WithName("ResourceId");
            // Name is required here just as on create, so every update must resend it, at no more
            // than 128 characters. An empty Id is reported as ResourceId.
            RuleFor(r => r.Name).NotEmpty().MaximumLength(128).WithName("Name");
        }
    }
}
