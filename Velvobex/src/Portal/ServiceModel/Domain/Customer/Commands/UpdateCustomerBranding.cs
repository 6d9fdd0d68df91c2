/*
 * POST command that sets a customer's branding: three logo images as raw bytes plus foreground and
 * background colour strings. Its validator requires both colours to be non-empty.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Commands;

[Authenticate]
[Route("/Customer/UpdateBranding", Verbs.POST)]
[RequiresAnyRole("GodMode", "KingMode", "Administrator")]
public class UpdateCustomerBranding : UserBoundPortalCommand
{
    /// <summary>
    /// The logo arrays have no rules, so null or empty arrays pass. The colour strings are checked
    /// only for presence, not format.
    /// </summary>
    public byte[] Logo { get; set; }
    public byte[] LargeLogo { get; set; }
    public byte[] ReportLogo { get; set; }
    public string ForegroundColor { get; set; }
    public string BackgroundColor { get; set; }
}

public class UpdateCustomerBrandingValidator : AbstractValidator<UpdateCustomerBranding>
{
    public UpdateCustomerBrandingValidator()
    {
        RuleFor(r => r.ForegroundColor).NotEmpty().WithName("Foreground Color");
        RuleFor(r => r.BackgroundColor).NotEmpty().WithName("Background Color");
    }
}
