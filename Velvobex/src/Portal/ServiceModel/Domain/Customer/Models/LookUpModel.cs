/*
 * Holds one lookup entry: a code, a display name, a primary filter value and a fractional sort
 * order.
 */
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Models
{
    public class LookUpModel : PortalModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string PrimaryFilter { get; set; }
        public float SortOrder { get; set; }
    }
}
