/*
 * Rejects AddNoteToWorkOrder when Note is empty or longer than 1000 characters, or when the Id
 * inherited from its base type is empty.
 */
using FluentValidation;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    public class AddNoteToWorkOrderValidator : AbstractValidator<AddNoteToWorkOrder>
    {
        public AddNoteToWorkOrderValidator()
        {
            RuleFor(r => r.Note).MaximumLength(1000).NotEmpty();
            RuleFor(r => r.Id).NotEmpty();
        }
    }
}
