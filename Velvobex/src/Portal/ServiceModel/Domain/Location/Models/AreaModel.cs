/*
 * Area record shape with its foreign keys held as strings rather than Guids, unlike the nullable
 * Guid ids in the area command.
 */
using ServiceStack;

using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class AreaModel : PortalModel
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string Postcode { get; set; }
        public string ProjectId { get; set; }
        public string CountryId { get; set; }
        /// <summary>
        /// QueryTerm.Ensure makes a filter on this field always apply, even under a query whose
        /// default term is Or.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string DataGroupId { get; set; }
    }
}
