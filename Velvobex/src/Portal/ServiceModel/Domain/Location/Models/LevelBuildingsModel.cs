/*
 * Level-building link row that also carries the level's code.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class LevelBuildingsModel : LevelBuildingModel
    {
        public string LevelCode { get; set; }
    }
}
