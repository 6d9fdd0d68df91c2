/*
 * Resource records: ResourceModel holds name, description, type, customer, path and configuration,
 * and ResourcesModel adds creation time, icon and a system flag.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Resources.Models
{
    public class ResourceModel : Objects.PortalModel
    {
        public string? Name { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// QueryTerm.Ensure makes a Type filter in ServiceStack AutoQuery always apply with AND,
        /// even when other conditions are joined with OR.
        /// </summary>
        [QueryDataField(Term = ServiceStack.QueryTerm.Ensure)]
        public string? Type { get; set; }
        public Guid? CustomerId { get; set; }
        public string? Path { get; set; }
        public ResourceConfigModel? Config { get; set; }
    }
    public class ResourcesModel : ResourceModel
    {
        public DateTimeOffset? Created { get; set; }
        public string? Icon { get; set; }
        [QueryDataField(Term = ServiceStack.QueryTerm.Ensure)]
        public bool IsSystem { get; set; }
    }
}
