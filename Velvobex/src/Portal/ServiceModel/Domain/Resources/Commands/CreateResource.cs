/*
 * A command that creates a resource with a name, a dashboard flag, optional configuration and
 * lists of roles to assign and unassign. It takes Id from the portal command base, and only
 * signed-in users in four roles may send it.
 */
using FluentValidation;

using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using ServiceStack;
using ServiceStack.Velvobex;
using System.Collections.Generic;

using FrameworkTypes = Velvobex.Portal.ServiceModel.Types;


namespace Velvobex.Portal.ServiceModel.Domain.Resources.Commands
{

    [Route("/Resource/CreateResource", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator")]
    [Authenticate]
    public class CreateResource : FrameworkTypes.UserBoundPortalCommand 
    {
        /// <summary>
        /// The validator below allows at most 128 characters, which is tighter than this 1024
        /// limit.
        /// </summary>
        [ValidateNotEmpty]
        [ValidateMaximumLength(1024)]
        public string? Name { get; set; }
        public bool IsDashboard { get; set; }
        public List<RoleModel>? RolesToAssign { get; set; }
        public List<RoleModel>? RolesToUnassign { get; set; }
        public ResourceConfigModel? Config { get; set; }
    }

    public class CreateResourceValidator : AbstractValidator<CreateResource>
    {
        public CreateResourceValidator()
        {
            // An empty Id is rejected and reported under the name ResourceId.
            RuleFor(r => r.Id).NotEmpty().WithName("ResourceId");
            RuleFor(r => r.Name).NotEmpty().MaximumLength(128).WithName("Name");
        }
    }
}
