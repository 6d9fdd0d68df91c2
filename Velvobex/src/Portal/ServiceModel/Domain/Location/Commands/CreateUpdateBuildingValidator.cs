/*
 * Sets the validation rules for a CreateUpdateBuilding request. Id, Name, Code and BuildingStatus
 * must be present, text fields have fixed length caps, and the four decimal measurements are
 * limited in digits. Each WithName sets the label used in that rule's error messages.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Commands
{
    public class CreateUpdateBuildingValidator : AbstractValidator<CreateUpdateBuilding>
    {
        public CreateUpdateBuildingValidator()
        {
            RuleFor(r => r.Id).NotEmpty().WithName("BuildingId");
            RuleFor(r => r.Name).NotEmpty().MaximumLength(256).WithName("Name");
            RuleFor(r => r.Code).NotEmpty().MaximumLength(256).WithName("Code");
            RuleFor(r => r.Alias).MaximumLength(60).WithName("Alias");
            // Both the 32-character cap and the digits-only pattern are skipped when UPRN is null
            // or blank. Otherwise "0012" passes and "12 34" fails.
            RuleFor(x => x.UPRN).MaximumLength(32).When(x => !string.IsNullOrWhiteSpace(x.UPRN))
                .Matches(@"^[0-9]+$").When(x => !string.IsNullOrWhiteSpace(x.UPRN));
            RuleFor(r => r.Address).MaximumLength(256).WithName("Address");
            RuleFor(r => r.Postcode).MaximumLength(11).WithName("Postcode");
            RuleFor(r => r.BuildingStatus).NotEmpty().WithName("BuildingStatus");
            RuleFor(r => r.ContactName).MaximumLength(128).WithName("Contact Name");
            RuleFor(r => r.ContactNumber).MaximumLength(32).WithName("Contact Number");
            // This allows at most 18 digits, with up to 8 after the point, so up to 10 before it.
            // Trailing zeros are not counted, so 12.5000000000 is checked as 12.5. A null value
            // passes.
            RuleFor(r => r.GIA).ScalePrecision(8, 18, true).WithName("GIA");
            RuleFor(r => r.NIA).ScalePrecision(8, 18, true).WithName("NIA");
            RuleFor(r => r.Latitude).ScalePrecision(8, 18, true).WithName("Latitude");
            RuleFor(r => r.Longitude).ScalePrecision(8, 18, true).WithName("Longitude");
        }
    }

}
