/*
 * A request for one report by the Id in its route, carrying the caller's context. It declares no
 * role or authentication attribute of its own.
 */
using FrameworkTypes = Velvobex.Portal.ServiceModel.Types;

using Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Messages;

using ServiceStack;

using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/GetReport/{Id}")]
    public class GetReport : IUserBoundMessage
    {
        public string Id { get; set; }
        public UserContext Context { get; set; }
    }
}
