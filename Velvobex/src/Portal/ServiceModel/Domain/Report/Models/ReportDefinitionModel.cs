/*
 * Holds a report definition in up to four nullable forms: JSON text, XML text, packed bytes and
 * packed text.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Models
{
    public class ReportDefinitionModel : PortalModel
    {
        public string? Json { get; set; }
        public string? Xml { get; set; }
        public byte[]? Packed { get; set; }
        public string? PackedString { get; set; }
    }
}
