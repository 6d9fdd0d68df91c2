/*
 * A command that deletes the resource named by the Id it inherits. It is open to the Location
 * Editor and GodMode roles, unlike create and update.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;

using FrameworkTypes = Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Resources.Commands
{

    [Route("/Resource/DeleteResource", "POST")]
    [RequiresAnyRole("Location Editor", "GodMode")]
    [Authenticate]
    public class DeleteResource : FrameworkTypes.UserBoundPortalCommand { }

    public class DeleteResourceValidator : AbstractValidator<DeleteResource>
    {
        public DeleteResourceValidator()
        {
            // An empty Id is rejected and reported as ResourceId.
            RuleFor(r => r.Id).NotEmpty().WithName("ResourceId");
        }
    }
}
