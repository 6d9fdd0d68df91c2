/*
 * Declares the POST request that resets two-factor authentication for the user named in
 * SelectedUserId, open to authenticated callers holding any of four roles. Its validator rejects a
 * null or empty SelectedUserId.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[ServiceStack.Velvobex.Authenticate]
[Route("/Authentication/ResetUserTwoFactor", "POST")]
[ServiceStack.Velvobex.RequiresAnyRole("Administrator", "GodMode", "User Manager", "KingMode")]
public class ResetUserTwoFactor : UserBoundPortalCommand
{
    public string SelectedUserId { get; set; }
}

public class ResetUserTwoFactorValidator : AbstractValidator<ResetUserTwoFactor>
{
    public ResetUserTwoFactorValidator()
    {
        RuleFor(r => r.SelectedUserId).NotEmpty().WithName("SelectedUserId");
    }
}
