/*
 * Links one level to one building through both ids and, optionally, the full level and building
 * models. It also carries per-link GEA, NIA and GIA figures and the data group name.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class LevelBuildingModel : PortalModel
    {
        public LevelModel Level { get; set; }

        public string LevelId { get; set; }

        public string BuildingId { get; set; }

        public BuildingModel Building { get; set; }

        public decimal? GEA { get; set; }

        public decimal? NIA { get; set; }

        public decimal? GIA { get; set; }

        public string DataGroupName { get; set; }
    }
}
