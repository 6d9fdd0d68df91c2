/*
 * Command with no route attribute for GodMode, KingMode or Portal Designer, carrying nothing
 * beyond its base. Its validator checks only the inherited Id.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;
using FluentValidation;


namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Portal Designer")]
    [ServiceStack.Velvobex.Authenticate]
    public class DeletePageCommand : UserBoundPortalCommand
    {
    }

    public class DeletePageValidator : AbstractValidator<DeletePageCommand>
    {
        public DeletePageValidator()
        {
            // NotEmpty fails for null, blank strings or the type's default value, so a request
            // with no Id is rejected.
            RuleFor(r => r.Id).NotEmpty();
        }
    }
}
