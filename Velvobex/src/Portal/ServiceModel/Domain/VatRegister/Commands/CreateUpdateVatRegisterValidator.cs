/*
 * Validates the create or update request for a VAT register entry. It checks Id, Name, Amount and
 * the date range, reporting each failure under the property's own name.
 */
using FluentValidation;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.VatRegister.Commands;

public class CreateUpdateVatRegisterValidator : AbstractValidator<CreateUpdateVatRegister>
{
    public CreateUpdateVatRegisterValidator()
    {
        RuleFor(r => r.Id).NotEmpty().WithName(nameof(CreateUpdateVatRegister.Id));
        RuleFor(r => r.Name).NotEmpty().MaximumLength(255).WithName(nameof(CreateUpdateVatRegister.Name));
        // NotEmpty also rejects a default value such as zero. PrecisionScale(18, 4, true) ignores
        // trailing zeros, so 12.3400 passes while 12.34567 fails with five decimals.
        RuleFor(r => r.Amount).NotEmpty().PrecisionScale(18, 4, true).WithName(nameof(CreateUpdateVatRegister.Amount));
        // DateTime.Now is read once when this constructor runs, not on each validation, so both
        // date bounds are fixed for the life of this validator instance.
        RuleFor(r => r.FromDate).NotEmpty().LessThanOrEqualTo(DateTime.Now).WithName(nameof(CreateUpdateVatRegister.FromDate));
        RuleFor(r => r.ToDate).NotEmpty().GreaterThan(DateTime.Now).WithName(nameof(CreateUpdateVatRegister.ToDate));
    }
}
