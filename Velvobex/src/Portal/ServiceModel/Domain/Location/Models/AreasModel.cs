/*
 * Area row for lists, adding display names of the linked country, project and data group.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class AreasModel : AreaModel
    {
        public string CountryEnglishName { get; set; }
        public string ProjectName { get; set; }

        public string DataGroupName { get; set; }
    }
}
