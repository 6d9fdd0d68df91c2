/*
 * A minimal report record that adds only an optional display name to the shared portal model.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Models
{
    public class ReportModel : PortalModel
    {
        public string? Name { get; set; }
    }
}
