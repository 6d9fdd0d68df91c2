/*
 * Requires ProjectId, DocumentId, BuildingId and LevelId on GetUsersWithPinningWorkOrders to be
 * non-null. Empty strings still pass, because NotNull does not test content, and Context is not
 * checked at all.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    public class GetUsersWithPinningWorkOrdersValidator : AbstractValidator<GetUsersWithPinningWorkOrders>
    {
        public GetUsersWithPinningWorkOrdersValidator()
        {
            RuleFor(x => x.ProjectId).NotNull();
            RuleFor(x => x.DocumentId).NotNull();
            RuleFor(x => x.BuildingId).NotNull();
            RuleFor(x => x.LevelId).NotNull();
        }
    }
}
