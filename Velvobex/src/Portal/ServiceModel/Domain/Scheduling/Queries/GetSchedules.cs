/*
 * Defines the authenticated /Scheduling/GetSchedules query over SchedulesModel for Velvobex admin
 * or scheduling role holders, OR-combining conditions by default while the Ensure-marked fields of
 * SchedulesModel stay mandatory.
 */
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Scheduling.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Types.Scheduling;
using Newtonsoft.Json;
using ServiceStack;
using System.Xml.Serialization;

namespace Velvobex.Portal.ServiceModel.Domain.Scheduling.Queries
{
    //ServiceStack Endpoint Definitions
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Scheduling/GetSchedules")]
    [QueryData(DefaultTerm = QueryTerm.Or)]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.SchedulingRoleName)]
    public class GetSchedules : QueryData<SchedulesModel>, IQuery<QueryList<SchedulesModel>>, IUserBoundMessage
    {
        public UserContext Context { get; set; }

        public string ObjectIds { get; set; }

        /// <summary>
        /// Nullable, so leaving it out gives null instead of the enum's default value.
        /// </summary>
        public ScheduleItemTypes? itemType { get; set; }
    }
}
