/*
 * Full building record extending the lookup model with address, contact, area, project and data
 * group details, and deriving display strings from its own fields. DisplayName joins Code and
 * Name. ScheduleName adds the postcode when one is present. GetBuildingStatus substitutes the
 * enum's None name when no status is stored.
 */
using ServiceStack;

using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class BuildingModel : BuildingLookUpModel
    {
        public string Postcode { get; set; }

        public decimal? Latitude { get; set; }

        public decimal? Longitude { get; set; }

        public string Address { get; set; }

        public string ContactName { get; set; }

        public string ContactNumber { get; set; }

        public string Alias { get; set; }

        public decimal? GIA { get; set; }

        public decimal? NIA { get; set; }

        [PropertyRender(RenderType.Bool)]
        public bool IsNew { get; set; }

        public AreaModel Area { get; set; }

        public string ScheduleName
        {
            get
            {
                // Example: Code "B1", Name "Main" and Postcode "P1" give "B1 | Main | P1". A null
                // or whitespace-only postcode gives just "B1 | Main".
                return string.IsNullOrWhiteSpace(Postcode)
                    ? DisplayName
                    : DisplayName + " | " + Postcode;
            }
        }

        /// <summary>
        /// String concatenation treats null as empty, so a null Code with Name "Main" yields " |
        /// Main".
        /// </summary>
        public string DisplayName => Code + " | " + Name;

        public string AreaName { get; set; }

        public string ProjectId { get; set; }

        public ProjectModel Project { get; set; }

        /// <summary>
        /// Ensure keeps a status filter in force even when the query's default term is Or.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string BuildingStatus { get; set; }

        public string UPRN { get; set; }

        public string GetBuildingStatus()
        {
            // A whitespace-only status counts as blank and is replaced as well.
            if(!string.IsNullOrWhiteSpace(BuildingStatus))
            {
                return BuildingStatus;
            }

            // The enum is named by its full path because, inside this class, BuildingStatus alone
            // resolves to the string property.
            return Velvobex.Portal.ServiceModel.Types.BuildingStatus.None.ToString();
        }

        public string DataGroupId { get; set; }
        public DataGroupModel DataGroup { get; set; }
    }
}
