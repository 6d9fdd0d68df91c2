/*
 * Defines the POST command that creates or updates a system from a SystemModel payload, and a
 * validator for that payload. Only signed-in callers holding any of the four listed roles reach
 * it.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Interfaces;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Commands;

[Route("/Asset/CreateUpdateSystem", "POST")]
[Authenticate, RequiresAnyRole("GodMode", "KingMode", "Administrator", "Asset Hierarchy")]
public class CreateUpdateSystem : UserBoundPortalCommand, IAutoFormSetRequest<SystemModel> {
    /// <summary>
    /// Model is the only property declared on this class.
    /// </summary>
    public SystemModel Model { get; set; }
}

public class CreateUpdateSystemValidator : AbstractValidator<CreateUpdateSystem> {
    public CreateUpdateSystemValidator() {
        // Only Name and Code must be non-empty; Key and HierarchyId go unchecked.
        RuleFor(p => p.Model.Name).NotEmpty().WithName(nameof(SystemModel.Name));
        RuleFor(p => p.Model.Code).NotEmpty().WithName(nameof(SystemModel.Code));
    }
}
