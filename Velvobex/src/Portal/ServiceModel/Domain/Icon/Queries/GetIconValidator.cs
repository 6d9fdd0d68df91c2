/*
 * Rejects a GetCustomIcon request whose Id is empty, labelling the failure with the Id property.
 */
using ServiceStack;
using FluentValidation;

namespace Velvobex.Portal.ServiceModel.Domain.Icon.Queries
{
    public class GetIconValidator : AbstractValidator<GetCustomIcon>
    {
        public GetIconValidator()
        {
            RuleFor(r => r.Id).NotEmpty();
        }
    }
}
