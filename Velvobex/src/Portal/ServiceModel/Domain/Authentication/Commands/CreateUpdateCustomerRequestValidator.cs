/*
 * Validates customer create-or-update requests with FluentValidation. Name, Country, County and
 * PostCode must be non-empty, and each listed text field has a maximum length. WithName sets the
 * label shown in failure messages. The self-registration PIN length cap is checked only for new
 * customers.
 */
using FluentValidation;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

public class CreateUpdateCustomerRequestValidator : AbstractValidator<CreateUpdateCustomerRequest>
{
    public CreateUpdateCustomerRequestValidator()
    {
        RuleFor(r => r.Name).NotEmpty().MaximumLength(256).WithName("Name");
        RuleFor(r => r.DomainName).MaximumLength(256).WithName("Host Name");
        RuleFor(r => r.Telephone).MaximumLength(64).WithName("Telephone");
        RuleFor(r => r.Town).MaximumLength(128).WithName("Town");
        RuleFor(r => r.Country).NotEmpty().MaximumLength(128).WithName("Country");
        RuleFor(r => r.County).NotEmpty().MaximumLength(128).WithName("County");
        RuleFor(r => r.PostCode).NotEmpty().MaximumLength(64).WithName("PostCode");
        RuleFor(r => r.Address1).MaximumLength(256).WithName("Address 1");
        RuleFor(r => r.Address2).MaximumLength(256).WithName("Address 2");
        RuleFor(r => r.Address3).MaximumLength(256).WithName("Address 3");

        // The PIN rule sits inside this condition, so when IsNew is false the PIN length is not
        // checked at all.
        When(r => r.IsNew, () =>
        {
            RuleFor(r => r.UserSelfRegistrationPin).MaximumLength(8).WithName("User Self-Registration Pin");
        });
    }
}
