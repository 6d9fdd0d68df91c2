/*
 * Defines the POST command that creates or updates a subsystem type from a SubSystemTypeModelLight
 * payload, and its validator requiring the payload's Name and Code. Only signed-in callers holding
 * any of the four listed roles reach it.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Interfaces;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Commands;

[Route("/Asset/CreateUpdateSubSystemType", "POST")]
[Authenticate, RequiresAnyRole("GodMode", "KingMode", "Administrator", "Asset Hierarchy")]
public class CreateUpdateSubSystemType : UserBoundPortalCommand, IAutoFormSetRequest<SubSystemTypeModelLight> {
    /// <summary>
    /// The payload is the light model type, matching the IAutoFormSetRequest type argument above.
    /// </summary>
    public SubSystemTypeModelLight Model { get; set; }
}

public class CreateUpdateSubSystemTypeValidator : AbstractValidator<CreateUpdateSubSystemType> {
    public CreateUpdateSubSystemTypeValidator() {
        // Name and Code reject null, empty or whitespace-only strings, and errors are reported
        // under the bare property names.
        RuleFor(p => p.Model.Name).NotEmpty().WithName(nameof(SubSystemTypeModelLight.Name));
        // Both rules run even when the first fails, so one response can list both fields.
        RuleFor(p => p.Model.Code).NotEmpty().WithName(nameof(SubSystemTypeModelLight.Code));
    }
}
