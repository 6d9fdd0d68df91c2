/*
 * Pairs a category name with an integer count; it has no id.
 */
namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class CategoryCountModel
    {
        public string Category { get; set; }
        public int Count { get; set; }
    }
}
