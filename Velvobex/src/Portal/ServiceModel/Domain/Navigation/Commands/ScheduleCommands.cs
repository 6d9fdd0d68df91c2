/*
 * Commands that change an existing schedule's status or delete it, each addressed by ScheduleId.
 */
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Types.Scheduling;

// The schedules dialog reads these from the Navigation.Commands namespace.
namespace Velvobex.Portal.ServiceModel.Domain.Navigation.Commands
{
    /// <summary>
    /// Changes only the status, without sending the rest of the schedule; it needs the same roles
    /// as CreateUpdateSchedule.
    /// </summary>
    [Route("/Scheduling/UpdateScheduleStatus", "POST")]
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.SchedulingRoleName)]
    public class UpdateScheduleStatus : UserBoundPortalCommand
    {
        public string ScheduleId { get; set; }
        public ScheduleStatus Status { get; set; }
    }

    /// <summary>
    /// Deletes by ScheduleId through a POST route rather than an HTTP DELETE.
    /// </summary>
    [Route("/Scheduling/DeleteSchedule", "POST")]
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.SchedulingRoleName)]
    public class DeleteSchedule : UserBoundPortalCommand
    {
        /// <summary>
        /// The id of the schedule to delete.
        /// </summary>
        public string ScheduleId { get; set; }
    }
}
