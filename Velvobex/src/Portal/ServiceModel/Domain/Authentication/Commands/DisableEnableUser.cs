/*
 * Declares the POST request that disables or enables the user named in SelectedUserId, with the
 * Disable flag sent alongside. Only authenticated callers holding one of four roles may send it,
 * and the validator requires a non-empty SelectedUserId.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[ServiceStack.Velvobex.Authenticate]
[Route("/Authentication/DisableEnableUser", "POST")]
[ServiceStack.Velvobex.RequiresAnyRole("Administrator", "User Manager", "KingMode", "GodMode")]
public class DisableEnableUser : UserBoundPortalCommand
{
    public string SelectedUserId { get; set; }
    public bool Disable { get; set; }
}

public class DisableEnableUserValidator : AbstractValidator<DisableEnableUser>
{
    public DisableEnableUserValidator()
    {
        RuleFor(r => r.SelectedUserId).NotEmpty().WithName("SelectedUserId");
    }
}
