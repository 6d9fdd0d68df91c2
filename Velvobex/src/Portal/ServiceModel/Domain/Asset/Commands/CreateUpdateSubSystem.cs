/*
 * Defines the POST command that creates or updates a subsystem from a SubSystemModel payload, and
 * the FluentValidation validator for it. Only signed-in callers holding one of the four listed
 * roles reach it.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Interfaces;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Commands;

[Route("/Asset/CreateUpdateSubSystem", "POST")]
[Authenticate, RequiresAnyRole("GodMode", "KingMode", "Administrator", "Asset Hierarchy")]
public class CreateUpdateSubSystem : UserBoundPortalCommand, IAutoFormSetRequest<SubSystemModel> {
    /// <summary>
    /// Model is the form payload named by the IAutoFormSetRequest type argument, and the validator
    /// reads only its Name and Code.
    /// </summary>
    public SubSystemModel Model { get; set; }
}

public class CreateUpdateSubSystemValidator : AbstractValidator<CreateUpdateSubSystem> {
    public CreateUpdateSubSystemValidator() {
        // NotEmpty rejects null, empty and whitespace-only strings, and WithName reports errors as
        // Name rather than Model.Name.
        RuleFor(p => p.Model.Name).NotEmpty().WithName(nameof(SubSystemModel.Name));
        // Each rule runs on its own, so a model missing both Name and Code yields two errors, one
        // per field.
        RuleFor(p => p.Model.Code).NotEmpty().WithName(nameof(SubSystemModel.Code));
    }
}
