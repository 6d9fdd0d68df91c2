/*
 * Validates UpdateCustomIcon requests: an id and a picture are required, and the code and name
 * must not be blank and must be at most 256 characters.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Commands;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
namespace Velvobex.Portal.ServiceModel.Domain.Icon.Commands
{
    public class UpdateIconValidator : AbstractValidator<UpdateCustomIcon>
    {
        public UpdateIconValidator()
        {
            RuleFor(r => r.Id).NotNull().NotEmpty();
            RuleFor(r => r.Code).NotEmpty().MaximumLength(256);
            RuleFor(r => r.Name).NotEmpty().MaximumLength(256);
            RuleFor(r => r.Picture).NotEmpty();
        }
    }
}
