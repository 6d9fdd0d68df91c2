
/*
 * Report payload carrying a type name and the report's Guid; DashboardContent extends it.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes
{
    [Serializable]
    public class ReportContent : ContentBase
    {
        public string TypeName { get; set; }
        public Guid ReportId { get; set; }
    }
}
