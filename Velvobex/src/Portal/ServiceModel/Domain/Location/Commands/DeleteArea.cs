/*
 * Declares the command posted to /Location/DeleteArea, which only authenticated callers holding a
 * listed role can use. Its validator rejects a null, empty or whitespace-only AreaId.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Commands
{
    [Authenticate]
    [Route("/Location/DeleteArea", "POST")]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class DeleteArea : UserBoundPortalCommand
    {
        public string AreaId { get; set; }
    }

    public class DeleteAreaValidator : AbstractValidator<DeleteArea>
    {
        public DeleteAreaValidator()
        {
            RuleFor(r => r.AreaId).NotEmpty().WithName("AreaId");
        }
    }
}
