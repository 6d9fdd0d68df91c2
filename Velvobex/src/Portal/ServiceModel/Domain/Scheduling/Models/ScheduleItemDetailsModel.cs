/*
 * Describes one schedule item as GetScheduleItems returns it: the linked object's id, its kind,
 * code, name and alias, and its customer.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Types.Scheduling;
using Newtonsoft.Json;
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Xml.Serialization;

namespace Velvobex.Portal.ServiceModel.Domain.Scheduling.Models
{
    public class ScheduleItemDetailsModel : PortalModel
    {
        public string ScheduleItemId { get; set; }

        /// <summary>
        /// Ensure keeps this filter mandatory even under an OR default, and Ignore keeps it out of
        /// OrmLite's column mapping.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        [Ignore]
        public string ScheduleId { get; set; }

        public string ObjectId { get; set; }

        [QueryDataField(Term = QueryTerm.Ensure)]
        public ScheduleItemTypes Type { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Alias { get; set; }

        public string CustomerId { get; set; }
        
    }
}
