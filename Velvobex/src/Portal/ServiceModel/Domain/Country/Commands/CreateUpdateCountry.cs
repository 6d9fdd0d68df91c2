/*
 * Command for POST /Country/CreateUpdateCountry carrying a country's names, ISO codes, currency
 * and data group, with a FluentValidation validator. The validator requires both names, the Id,
 * the currency and the currency code to be non-empty. It caps the names at 70 characters and the
 * currency fields at 10.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Country.Commands;

[Route("/Country/CreateUpdateCountry",Verbs.POST)]
[Authenticate]
[RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "KingMode")]
public class CreateUpdateCountry : UserBoundPortalCommand
{
    public string EnglishName { get; set; }
    public string NativeName { get; set; }
    public string IsoAlpha2Code { get; set; }
    public string IsoAlpha3Code { get; set; }
    public string Currency { get; set; }
    public string CurrencyCode { get; set; }
    public string DataGroupId { get; set; }
}

public class CreateUpdateCountryValidator : AbstractValidator<CreateUpdateCountry>
{
    public CreateUpdateCountryValidator()
    {
        // The ISO codes and DataGroupId have no rules, so they may be empty or of any length.
        var maxNameLength = 70;
        var maxCodeLength = 10;

        RuleFor(r => r.EnglishName).NotEmpty().WithName("English Name");
        RuleFor(r => r.NativeName).NotEmpty().WithName("Native Name");
        // Id is inherited from UserBoundPortalCommand; error messages label it CountryId.
        RuleFor(r => r.Id).NotEmpty().WithName("CountryId");
        RuleFor(r => r.Currency).NotEmpty().WithName("Currency");
        RuleFor(r => r.CurrencyCode).NotEmpty().WithName("Currency Code");

        // MaximumLength lets null through, leaving null to the NotEmpty rules above. A
        // 71-character English name fails here.
        RuleFor(r => r.EnglishName).MaximumLength(maxNameLength).WithName("English Name");
        RuleFor(r => r.NativeName).MaximumLength(maxNameLength).WithName("Native Name");
        RuleFor(r => r.Currency).MaximumLength(maxCodeLength).WithName("Currency");
        RuleFor(r => r.CurrencyCode).MaximumLength(maxCodeLength).WithName("Currency Code");
    }
}
