/*
 * Abstract base for the typed content updates, holding a name, a URL and a role-id list. Each
 * subclass validator calls this generic validator's constructor first and so inherits its name and
 * URL rules.
 */
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;
using FluentValidation;

using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    public abstract class UpdateContentCommand : PortalCommand
    {
        public UpdateContentCommand()
        {
            // Starting with an empty list lets handlers enumerate the roles without a null check
            // when the client omits them.
            SelectedRoleIds = new List<string>();
        }
        public string Name { get; set; }

        public string Url { get; set; }

        public List<string> SelectedRoleIds { get; set; }
    }

    public abstract class UpdateContentCommandValidator<T> : AbstractValidator<T>
        where T : UpdateContentCommand
    {
        public UpdateContentCommandValidator()
        {
            RuleFor(v => v.Name).NotEmpty();
            RuleFor(v => v.Url).NotEmpty();
        }
    }
}
