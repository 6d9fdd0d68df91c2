/*
 * FluentValidation rules for AddEventToWorkOrder: ObjectId and EventId must be non-empty and are
 * reported under the labels WorkOrderId and Event, while Notes may be null but no longer than 1500
 * characters.
 */
using FluentValidation;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    public class AddEventToWorkOrderValidator : AbstractValidator<AddEventToWorkOrder>
    {
        public AddEventToWorkOrderValidator()
        {
            RuleFor(r => r.ObjectId)
                .NotEmpty()
                .WithName("WorkOrderId")
                .WithMessage("Please provide a WorkOrderId");

            RuleFor(r => r.EventId)
                .NotEmpty()
                .WithName("Event")
                .WithMessage("Please provide a Event");

            RuleFor(r => r.Notes).MaximumLength(1500).WithName("Notes");
        }
    }
}
