/*
 * A query for dashboards, answered with a list of report models, with the caller's context carried
 * on the request. Only signed-in users in one of four listed roles may call it.
 */
using System.Collections.Generic;
using FrameworkQueries = Velvobex.Portal.FrameworkModel.Queries;

using ServiceStack;
using ServiceStack.Velvobex;

using ReportModels = Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetDashboards")]
    [RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator")]
    [Authenticate]
    public class GetDashboards : FrameworkQueries.IQuery<List<ReportModels.ReportModel>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }
    }
}
