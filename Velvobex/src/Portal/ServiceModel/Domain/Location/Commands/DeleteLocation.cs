/*
 * Request to delete a location by LocationId, open to authenticated users in Administrator, Data
 * Administrator, GodMode or Location Editor. The paired validator requires LocationId to be a
 * non-empty, non-whitespace string.
 */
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
    [Route("/Location/DeleteLocation", "POST")]

    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class DeleteLocation : UserBoundPortalCommand
    {
        public string LocationId { get; set; }
    }

    public class DeleteLocationValidator : AbstractValidator<DeleteLocation>
    {
        public DeleteLocationValidator()
        {

            // WithName uses the property name itself, so error messages refer to LocationId.
            RuleFor(r => r.LocationId).NotEmpty()
           .WithName(nameof(DeleteLocation.LocationId));
        }
    }
}
