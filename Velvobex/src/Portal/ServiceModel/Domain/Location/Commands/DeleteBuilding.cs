using FluentValidation;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Messages;
using ServiceStack;
using ServiceStack.Velvobex;
using FluentValidation;
using FluentValidation.Validators;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Commands
{
    /// <summary>
    /// Request to delete a building by BuildingId, with a validator that rejects null, empty or
    /// whitespace ids. Only Location Editor and GodMode may call it, a narrower set than the level
    /// and location deletes, which also admit Administrator and Data Administrator.
    /// </summary>
    [Authenticate]
    [Route("/Location/DeleteBuilding", "POST")]
    [RequiresAnyRole("Location Editor", "GodMode")]
    public class DeleteBuilding : UserBoundPortalCommand
    {
        public string BuildingId { get; set; }
    }

    public class DeleteBuildingValidator : AbstractValidator<DeleteBuilding>
    {
        public DeleteBuildingValidator()
        {

            RuleFor(r => r.BuildingId).NotEmpty()
           .WithName(nameof(DeleteBuilding.BuildingId));
        }
    }
}
