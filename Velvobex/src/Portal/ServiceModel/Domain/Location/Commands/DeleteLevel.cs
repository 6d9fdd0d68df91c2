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
    [Authenticate]
    [Route("/Location/DeleteLevel", "POST")]
    [RequiresAnyRole("Administrator","Data Administrator", "GodMode", "Location Editor")]

    public class DeleteLevel : UserBoundPortalCommand
    {
        /// <summary>
        /// Holds the level to remove. Its validator requires it to be non-empty, while roles are
        /// checked separately by the attributes above.
        /// </summary>
        public string LevelId { get; set; }
    }

    public class DeleteLevelValidator : AbstractValidator<DeleteLevel>
    {
        public DeleteLevelValidator()
        {

            // NotEmpty rejects null, "" and whitespace-only values. Any other string passes; this
            // validator does not check that the level exists.
            RuleFor(r => r.LevelId).NotEmpty()
           .WithName(nameof(DeleteLevel.LevelId));
        }
    }

}
