/*
 * A POST command that sets the GEA, NIA and GIA area figures for one level of a building, with a
 * FluentValidation validator that checks the number format of each figure. Only authenticated
 * callers holding one of the five listed roles are admitted.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;
using System;
using System.ComponentModel.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Commands
{
    [Route("/Location/CreateUpdateLevelBuilding", "POST")]
    [Authenticate]
    [RequiresAnyRole(MerchelloRoles.Administrator, MerchelloRoles.DataAdministrator, MerchelloRoles.GodMode, MerchelloRoles.KingMode, MerchelloRoles.LocationEditor)]
    public class CreateUpdateLevelBuilding : UserBoundPortalCommand
    {
        /// <summary>
        /// ServiceStack's declarative NotEmpty rejects Guid.Empty, so a request that omits either
        /// id fails, because an unset Guid defaults to empty.
        /// </summary>
        [ValidateNotEmpty]
        public Guid BuildingId { get; set; }
        [ValidateNotEmpty]
        public Guid LevelId { get; set; }
        /// <summary>
        /// All three areas are nullable, so a caller may send any subset of them.
        /// </summary>
        public decimal? GEA { get; set; }
        public decimal? NIA { get; set; }
        public decimal? GIA { get; set; }
    }

    public class CreateUpdateLeveBuildingValidator : AbstractValidator<CreateUpdateLevelBuilding>
    {
        public CreateUpdateLeveBuildingValidator()
        {
            // ScalePrecision(2, 18, true) allows at most 2 decimal places and 18 digits in total,
            // so 1234.567 fails. With trailing zeros ignored, 12.500 passes as 12.5. A null value
            // passes.
            RuleFor(r => r.GEA)
                .ScalePrecision(2, 18, true)
                .WithName(nameof(CreateUpdateLevelBuilding.GEA));

            RuleFor(r => r.NIA)
                .ScalePrecision(2, 18, true)
                .WithName(nameof(CreateUpdateLevelBuilding.NIA));

            RuleFor(r => r.GIA)
                .ScalePrecision(2, 18, true)
                .WithName(nameof(CreateUpdateLevelBuilding.GIA));
        }
    }
}
