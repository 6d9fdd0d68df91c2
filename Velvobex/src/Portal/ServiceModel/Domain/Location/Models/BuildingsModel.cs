namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    /// <summary>
    /// Adds the data group name for list views.
    /// </summary>
    public class BuildingsModel : BuildingModel
    {
        public string DataGroupName { get; set; }
    }
}
