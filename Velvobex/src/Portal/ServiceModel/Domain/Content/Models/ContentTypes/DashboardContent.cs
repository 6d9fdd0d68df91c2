/*
 * Dashboard payload that reuses ReportContent's type name and report Guid unchanged.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes
{
    [Serializable]
    public class DashboardContent : ReportContent
    {

    }
}
