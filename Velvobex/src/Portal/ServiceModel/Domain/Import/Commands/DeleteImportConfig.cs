/*
 * GodMode-only POST that deletes one import configuration, named by ImportConfigId. It comes with
 * a FluentValidation validator that checks the id is present.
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


namespace Velvobex.Portal.ServiceModel.Domain.Import.Commands
{
    [Authenticate]
    [Route("/DataImport/DeleteImportConfig", "POST")]
    [RequiresAnyRole("GodMode")]
    public class DeleteImportConfig : UserBoundPortalCommand
    {
        public string ImportConfigId { get; set; }
    }

    public class DeleteImportConfigValidator : AbstractValidator<DeleteImportConfig>
    {
        public DeleteImportConfigValidator()
        {
            // NotEmpty fails for null, "" and whitespace such as " ". Any other string passes,
            // whether or not a configuration with that id exists.
            RuleFor(r => r.ImportConfigId).NotEmpty()
                    .WithName(nameof(DeleteImportConfig.ImportConfigId));
        }
    }
}
