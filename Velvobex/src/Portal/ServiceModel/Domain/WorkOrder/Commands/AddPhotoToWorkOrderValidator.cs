/*
 * Validates a request that adds a photo to a work order: the photo and picture type are required,
 * and notes are length-capped.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    public class AddPhotoToWorkOrderValidator : AbstractValidator<AddPhotoToWorkOrder>
    {
        public AddPhotoToWorkOrderValidator()
        {
            // NotEmpty fails on null, empty or default values, and reports the custom message.
            RuleFor(r => r.Photo)
                .NotEmpty()
                .WithName(nameof(AddPhotoToWorkOrder.Photo))
                .WithMessage("Please provide a photo");

            RuleFor(r => r.PictureType)
                .NotEmpty()
                .WithName(nameof(AddPhotoToWorkOrder.PictureType))
                .WithMessage("Please provide a picture type");

            // Notes may be omitted, since a null passes MaximumLength, but a value longer than
            // 1000 characters fails.
            RuleFor(r => r.Notes)
                .MaximumLength(1000)
                .WithName(nameof(AddPhotoToWorkOrder.Notes));
        }
    }
}
