/*
 * An authenticated POST command that raises a work order against a building, level, location,
 * asset, contract and problem, with descriptions, a health-and-safety flag, photos and pinning
 * data. Only the WorkOrderSelf and GodMode roles may call it. Its validator,
 * CreateClientRequestValidator, requires a problem and caps the long description.
 */
using System.Collections.Generic;
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    [Authenticate]
    [Route("/WorkOrder/CreateWorkOrder", "POST")]
    [RequiresAnyRole(MerchelloRoles.WorkOrderSelf, MerchelloRoles.GodMode)]
    public class CreateWorkOrder : UserBoundPortalCommand
    {
        public string LevelId { get; set; }
        public string ContractId { get; set; }
        public string ProblemId { get; set; }
        public string BuildingId { get; set; }
        public string LocationId { get; set; }
        public string AssetId { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string Category { get; set; }
        public string WhosAffected { get; set; }
        public bool IsHealthAndSafetyIssue { get; set; }
        public List<WorkOrderPhoto> Photos { get; set; }
        /// <summary>
        /// Has no initializer, so an omitted value is the enum's default.
        /// </summary>
        public WorkOrderType Type { get; set; }
        /// <summary>
        /// A plain string, unlike the ImageLayerCollection used by the pinning commands.
        /// </summary>
        public string PinningData { get; set; }
        public string DocumentId { get; set; }
    }

    public class CreateClientRequestValidator : AbstractValidator<CreateWorkOrder>
    {
        public CreateClientRequestValidator()
        {
            // The only required field. A null or empty ProblemId fails and is reported as
            // "Problem" with the custom message.
            RuleFor(r => r.ProblemId)
                .NotEmpty()
                .WithName("Problem")
                .WithMessage("Please select a problem.");

            // Errors are reported under the name "FullDetails". A null passes, while a value
            // longer than 1500 characters fails.
            RuleFor(r => r.LongDescription)
                .MaximumLength(1500)
                .WithName("FullDetails");
        }
    }
}
