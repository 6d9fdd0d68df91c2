/*
 * Declares the authenticated POST command that deletes a VAT register entry by VatRegisterId, open
 * to the Administrator, GodMode or KingMode roles. It also holds the validator that runs against
 * that command.
 */
using ServiceStack.Velvobex;
using ServiceStack;
using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.FrameworkModel.Commands;

namespace Velvobex.Portal.ServiceModel.Domain.VatRegister.Commands;

[Authenticate]
[RequiresAnyRole(new[] { nameof(PortalRole.Administrator), nameof(PortalRole.GodMode), nameof(PortalRole.KingMode) })]
[Route("/Vat/DeleteVatRegister", Verbs.POST)]
public class DeleteVatRegister : UserBoundPortalCommand
{
    public string VatRegisterId { get; set; }
}

public class DeleteVatRegisterValidator : AbstractValidator<DeleteVatRegister>
{
    public DeleteVatRegisterValidator()
    {
        // NotEmpty rejects null, empty and whitespace-only ids.
        RuleFor(vr => vr.VatRegisterId).NotEmpty().WithName(nameof(DeleteVatRegister.VatRegisterId));
    }
}
