/*
 * Named category whose Id comes from the PortalModel base type.
 */
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class CategoryModel : PortalModel
    {
        public string Name { get; set; }
    }
}
