/*
 * Declares the POST request that resets login attempts for the user named in SelectedUserId, open
 * to authenticated callers holding any of four roles. Its validator fails when SelectedUserId is
 * null or empty.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[ServiceStack.Velvobex.Authenticate]
[Route("/Authentication/ResetUserLoginAttempts", "POST")]
[ServiceStack.Velvobex.RequiresAnyRole("Administrator", "GodMode", "User Manager", "KingMode")]
public class ResetUserLoginAttempts : UserBoundPortalCommand
{
    public string SelectedUserId { get; set; }
}

public class ResetUserLoginAttemptsValidator : AbstractValidator<ResetUserLoginAttempts>
{
    public ResetUserLoginAttemptsValidator()
    {
        RuleFor(r => r.SelectedUserId).NotEmpty().WithName("SelectedUserId");
    }
}
