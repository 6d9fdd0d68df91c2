/*
 * Declares the command posted to /Location/CreateUpdateLocation and the validator that checks it.
 * Callers must be authenticated and hold one of five listed roles. Name, RoomNumber, Description
 * and the inherited Id are required. The optional area, building, level, risk, department and data
 * group ids have no rules here.
 */
using System;
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Commands
{
    [Route("/Location/CreateUpdateLocation", "POST")]
    [Authenticate]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor", "KingMode")]
    public class CreateUpdateLocation : UserBoundPortalCommand
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string RoomNumber { get; set; }
        public string Block { get; set; }
        public string Barcode { get; set; }
        public Guid? AreaId { get; set; }
        public Guid? BuildingId { get; set; }
        public Guid? LevelId { get; set; }
        public string LocationType { get; set; }
        public bool PhotoProhibited { get; set; }
        public decimal? GIA { get; set; }
        public decimal? NIA { get; set; }
        public Guid? DataGroupId { get; set; }
        public Guid? RiskId { get; set; }
        public Guid? DepartmentId { get; set; }

    }

    public class CreateUpdateLocationValidator : AbstractValidator<CreateUpdateLocation>
    {
        public CreateUpdateLocationValidator()
        {
            RuleFor(r => r.Id).NotEmpty().WithName("BuildingId");
            RuleFor(r => r.Name).NotEmpty().MaximumLength(256).WithName("Name");
            RuleFor(r => r.RoomNumber).NotEmpty().MaximumLength(256).WithName("RoomNumber");
            RuleFor(r => r.Description).NotEmpty().MaximumLength(256).WithName("Description");
            // Barcode and Block may be left empty, but they are capped at 256 characters.
            RuleFor(r => r.Barcode).MaximumLength(256).WithName("Barcode");
            RuleFor(r => r.Block).MaximumLength(256).WithName("Block");
            // GIA and NIA allow at most two decimal places within 18 digits, so 120.50 passes and
            // 120.505 fails. Trailing zeros are not counted, and a null value passes.
            RuleFor(r => r.GIA).ScalePrecision(2, 18, true).WithName("GIA");
            RuleFor(r => r.NIA).ScalePrecision(2, 18, true).WithName("NIA");
        }
    }
}
