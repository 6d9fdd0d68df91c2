/*
 * Location list row adding the names and codes of the linked area, building, level, data group,
 * risk and department.
 */
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class LocationsModel : LocationModel
    {
        public string AreaName { get; set; }

        public string BuildingName { get; set; }

        public string LevelCode { get; set; }

        public string LevelDescription { get; set; }

        /// <summary>
        /// Held here as a plain settable string, unlike LevelModel.DisplayName, which is computed
        /// from code and description.
        /// </summary>
        public string LevelDisplayName { get; set; }

        public string DataGroupName { get; set; }

        public string RiskCode { get; set; }

        public string DepartmentCode { get; set; }

        public string DepartmentName { get; set; }
    }
}
