/*
 * An authenticated POST command that replaces the pinning layers of a work order within a project.
 * It has no role attribute, and its validator checks only the two ids.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    [Route("/WorkOrder/UpdatePinningData", "POST")]
    [Authenticate]
    public class UpdatePinningData : UserBoundPortalCommand
    {
        public string WorkOrderId { get; set; }
        public string ProjectId { get; set; }
        /// <summary>
        /// Not covered by the validator, so a null collection passes.
        /// </summary>
        public ImageLayerCollection PinningData { get; set; }
    }

    public class UpdatePinningDataValidator : AbstractValidator<UpdatePinningData>
    {
        public UpdatePinningDataValidator()
        {
            // NotNull lets an empty string through for both ids.
            RuleFor(r => r.ProjectId).NotNull();
            RuleFor(r => r.WorkOrderId).NotNull();
        }
    }
}
