/*
 * Level list row whose GridSortOrder joins the data group name and sort order.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class LevelsModel : LevelModel
    {
        /// <summary>
        /// No padding is added, so group "A" with SortOrder 10 gives "A10", which sorts as text
        /// before "A2".
        /// </summary>
        public string GridSortOrder { get { return DataGroupName + SortOrder.ToString(); } }
    }
}
