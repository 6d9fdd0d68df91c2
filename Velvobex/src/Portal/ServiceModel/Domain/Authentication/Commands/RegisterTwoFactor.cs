/*
 * Declares the POST request an authenticated user sends to register two-factor authentication with
 * a code, together with its validator. Both validator rules report the same user-facing message,
 * so any bad input reads the same to the caller.
 */
using System.Text.RegularExpressions;
using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[Route("/Authentication/RegisterTwoFactor", "POST")]
[ServiceStack.Velvobex.Authenticate]
public class RegisterTwoFactor : UserBoundPortalCommand
{
    public string Code { get; set; }
    public string UserId { get; set; }
}

public class RegisterTwoFactorValidator : AbstractValidator<RegisterTwoFactor>
{
    public RegisterTwoFactorValidator()
    {
        RuleFor(x => x).Custom((x, context) =>
        {
            // A null code skips the pattern check and is reported by NotEmpty below. "123456"
            // passes this check, while "12345" or "12345a" fail the exactly-six-digits pattern.
            if (x.Code != null && !Regex.IsMatch(x.Code, "^\\d{6}$"))
            {
                context.AddFailure("Code", "2FA code invalid. Please verify and re-enter.");
            }
        });

        RuleFor(r => r.Code).NotEmpty().WithMessage("2FA code invalid. Please verify and re-enter.");
    }
}
