/*
 * GET /Task/GetProblems query over WorkOrderProblemModel, answered with a List rather than a
 * QueryList and open to authenticated users holding either listed role. Context is the UserContext
 * that IUserBoundMessage requires.
 */
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using System.Collections.Generic;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries
{
    [Route("/Task/GetProblems", HttpMethods.Get)]
    [Authenticate]
    [RequiresAnyRole("Self Service Work Orders", "GodMode")]
    public class GetProblems :
        QueryData<WorkOrderProblemModel>,
        IQuery<List<WorkOrderProblemModel>>,
        IUserBoundMessage
    {
        /// <summary>
        /// WorkOrderProblemModel has no ContractId field, so this value matches no model property
        /// by name, whereas Category does.
        /// </summary>
        public string ContractId { get; set; }
        public string Category { get; set; }
        public UserContext Context { get; set; }
    }
}
