/*
 * POST command at /Content/Add, open to GodMode, KingMode, Administrator or Portal Designer,
 * carrying a name, type, definition and URL. Its validator rejects any of the four that is null,
 * empty or whitespace. It extends PortalCommand and declares Context itself to meet
 * IUserBoundMessage.
 */
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;
using FluentValidation;

using System;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    [Route("/Content/Add", "POST")]
    public class CreateContentCommand : PortalCommand, IUserBoundMessage
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public string Definition { get; set; }

        public string Url { get; set; }
        public UserContext Context { get; set; }
    }

    public class CreateContentCommandValidator : AbstractValidator<CreateContentCommand>
    {
        public CreateContentCommandValidator()
        {
            RuleFor(v => v.Name).NotEmpty();
            RuleFor(v => v.Type).NotEmpty();
            RuleFor(v => v.Url).NotEmpty();
            RuleFor(v => v.Definition).NotEmpty();
        }
    }
}
