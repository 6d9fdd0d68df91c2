/*
 * Defines the GodMode-only POST that creates or updates an import configuration, along with its
 * FluentValidation rules. The command carries a name, a public flag, an optional data group Guid
 * and the configuration as a string.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Messages;
using ServiceStack;
using ServiceStack.Velvobex;
using System;
using FluentValidation;
using FluentValidation.Validators;

namespace Velvobex.Portal.ServiceModel.Domain.Import.Commands
{
    [Route("/DataImport/CreateUpdateImportConfig", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode")]
    public class CreateUpdateImportConfig : UserBoundPortalCommand
    {
        public string Name { get; set; }
        public bool IsPublic { get; set; }
        public Guid? DataGroupId { get; set; }
        public string Config { get; set; }
    }

    public class CreateUpdateImportConfigValidator : AbstractValidator<CreateUpdateImportConfig>
    {
        public CreateUpdateImportConfigValidator()
        {
            // Id is declared on the base command, not here. Even a create must therefore send it,
            // and errors report it under the name ImportConfigId.
            RuleFor(r => r.Id).NotEmpty()
                    .WithName("ImportConfigId");
            // NotEmpty rejects null, empty and whitespace-only names. MaximumLength caps the
            // length at 64 characters, so a 64-character name passes and a 65-character name
            // fails.
            RuleFor(r => r.Name).NotEmpty().MaximumLength(64)
                    .WithName(nameof(CreateUpdateImportConfig.Name) );
        }
    }

}
