/*
 * Defines the POST request carrying a building's fields, its area, project and data group ids, and
 * separate lists of levels and projects to assign or unassign. It is open only to authenticated
 * callers holding one of four roles. No validator is declared alongside it.
 */
using System;
using System.Collections.Generic;

using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Commands
{
    [Route("/Location/CreateUpdateBuilding", "POST")]
    [Authenticate]
    [RequiresAnyRole("Administrator", "Data Administrator", "GodMode", "Location Editor")]
    public class CreateUpdateBuilding : UserBoundPortalCommand
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Postcode { get; set; }

        /// <summary>
        /// Latitude and Longitude are nullable, so a request can omit coordinates entirely.
        /// </summary>
        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }

        public string Address { get; set; }

        public string ContactName { get; set; }

        public string ContactNumber { get; set; }

        public string Alias { get; set; }

        public decimal? GIA { get; set; }

        public decimal? NIA { get; set; }

        public string UPRN { get; set; }

        public Guid? AreaId { get; set; }

        public Guid? ProjectId { get; set; }

        public Guid? DataGroupId { get; set; }

        /// <summary>
        /// Status is sent as a string. BuildingModel.GetBuildingStatus treats a blank value as the
        /// BuildingStatus enum's None.
        /// </summary>
        public string BuildingStatus { get; set; }

        /// <summary>
        /// Levels and projects travel as full model objects rather than bare ids. Because the
        /// assign and unassign lists are separate, one request can both add and remove links.
        /// </summary>
        public List<LevelModel> LevelsToAssign { get; set; }

        public List<LevelModel> LevelsToUnassign { get; set; }

        public List<ProjectModel> ProjectsToAssign { get; set; }

        public List<ProjectModel> ProjectsToUnassign { get; set; }
    }
}
