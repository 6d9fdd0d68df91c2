/*
 * A query for the rows of parameter Id within report ReportId, both taken from the route, with
 * optional parameter values held as one string. Each returned row is a collection of column-name
 * and value pairs, the same shape as ReportParameter.Data.
 */
using System.Collections.Generic;
using FrameworkQueries = Velvobex.Portal.FrameworkModel.Queries;

using Velvobex.Portal.ServiceModel.Messages;

using ServiceStack;
using ServiceStack.Velvobex;

using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetReportParameterData/{ReportId}/{Id}")]
    [RequiresAnyRole("GodMode", "KingMode", "Report Designer", "Administrator")]
    [Authenticate]
    public class GetReportParameterData : FrameworkQueries.IQuery<List<ICollection<KeyValuePair<string, object>>>>, IUserBoundMessage
    {
        public string Id { get; set; }
        public string ReportId { get; set; }
        public string? Parameters { get; set; }
        public UserContext Context { get; set; }
    }
}
