/*
 * Defines the password change request and its FluentValidation rules. Both password fields must be
 * non-empty and equal. A request that names a user other than the caller fails unless it is
 * flagged as an admin reset.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Utility;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[NoAuthenticate]
[Route("/Authentication/ChangePassword", "POST")]
public class ChangePasswordRequest : UserBoundPortalCommand
{
    public bool PasswordExpired { get; set; }
    public string? ActivationId { get; set; }
    public string? Password { get; set; }
    public string? ConfirmPassword { get; set; }
    public bool AdminPasswordReset { get; set; }
    /// <summary>
    /// When this is null, the second custom rule below accepts the request.
    /// </summary>
    public string? SelectedUserId { get; set; }
}

public class ChangePasswordRequestValidator : AbstractValidator<ChangePasswordRequest>
{
    public ChangePasswordRequestValidator()
    {
        RuleFor(r => r.Password).NotEmpty();
        RuleFor(r => r.ConfirmPassword).NotEmpty();

        RuleFor(x => x).Custom((x, context) =>
        {
            // Two null strings compare equal here, so this rule passes them; the NotEmpty rules
            // above report that case instead.
            if (x.Password != x.ConfirmPassword)
            {
                context.AddFailure(nameof(x.Password), VelvobexStringValidator.Messages.PasswordsShouldMatch);
            }
        });

        RuleFor(request => request).Custom((request, context) =>
        {
            // Example: SelectedUserId "b", Context.UserId "a" and AdminPasswordReset false adds a
            // failure. A null SelectedUserId, a matching id or an admin reset passes.
            if (!request.AdminPasswordReset && request.SelectedUserId != null && request.SelectedUserId != request.Context.UserId)
            {
                context.AddFailure(nameof(request.SelectedUserId), "Password reset can only be done by user itself or administrator.");
            }
        });
    }
}
