/*
 * A request that takes level, building, document and project ids, descriptions, a category and
 * image-layer pinning data, and answers with a single string in a ScalarResponse. It is bound to
 * GET and open only to the five listed roles. The validator requires the four ids to be non-null.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Domain.Pinning.Models;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands
{
    [Route("/WorkOrder/CreatePinningWorkOrder", "GET")]
    [Authenticate]
    [RequiresAnyRole(MerchelloRoles.WorkOrderSelf, MerchelloRoles.GodMode, MerchelloRoles.KingMode, MerchelloRoles.Administrator, MerchelloRoles.DataAdministrator)]
    public class CreatePinningWorkOrder : UserBoundPortalQuery<ScalarResponse<string>>
    {
        public string LevelId { get; set; }
        public string BuildingId { get; set; }
        public string ShortDescription { get; set; }
        public string LongDescription { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Defaults to WorkOrderType.PIN, so the type is PIN unless the caller sends another value.
        /// </summary>
        public WorkOrderType Type { get; set; } = WorkOrderType.PIN;
        /// <summary>
        /// Structured as an ImageLayerCollection here, while CreateWorkOrder carries pinning data
        /// as a plain string.
        /// </summary>
        public ImageLayerCollection PinningData { get; set; }
        public string DocumentId { get; set; }
        public string ProjectId { get; set; }
    }

    public class CreatePinningWorkOrderValidator : AbstractValidator<CreatePinningWorkOrder>
    {
        public CreatePinningWorkOrderValidator()
        {
            // NotNull only rejects a missing value, so an empty string passes all four id rules.
            RuleFor(r => r.LevelId).NotNull();
            RuleFor(r => r.BuildingId).NotNull();
            RuleFor(r => r.DocumentId).NotNull();
            RuleFor(r => r.ProjectId).NotNull();
        }
    }
}
