/*
 * Validates GetPinningWorkOrdersByUsers: Users must be non-null and non-empty, while ProjectId,
 * DocumentId, BuildingId and LevelId only have to be non-null, so empty values still pass.
 */
using FluentValidation;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    public class GetPinningWorkOrdersByUsersValidator : AbstractValidator<GetPinningWorkOrdersByUsers>
    {
        public GetPinningWorkOrdersByUsersValidator()
        {
            RuleFor(x => x.Users).NotNull().NotEmpty();
            RuleFor(x => x.ProjectId).NotNull();
            RuleFor(x => x.DocumentId).NotNull();
            RuleFor(x => x.BuildingId).NotNull();
            RuleFor(x => x.LevelId).NotNull();
        }
    }
}
