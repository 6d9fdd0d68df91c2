/*
 * Declares a POST request, marked NoAuthenticate, that starts a password reset for an email
 * address and carries an activation URL and a NewRegistration flag. The validator requires a
 * non-empty, well-formed email address and a non-empty activation URL.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[NoAuthenticate]
[Route("/Authentication/PasswordReset", "POST")]
public class PasswordResetRequest : PortalCommand
{
    public string EmailAddress { get; set; }
    public string ActivationUrl { get; set; }
    public bool NewRegistration { get; set; }
}

public class PasswordResetRequestValidator : AbstractValidator<PasswordResetRequest>
{
    public PasswordResetRequestValidator()
    {
        RuleFor(r => r.EmailAddress).NotEmpty().EmailAddress().WithName("Email Address");
        RuleFor(r => r.ActivationUrl).NotEmpty().WithName("Activation Url");
    }
}
