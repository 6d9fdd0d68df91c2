/*
 * Command that saves a schedule: its code, description, status, recurrence and optional start and
 * finish dates.
 */
using System;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Types.Scheduling;

namespace Velvobex.Portal.ServiceModel.Domain.Scheduling.Commands
{
    /// <summary>Creates the schedule with this Id, or updates it when it exists.</summary>
    [Route("/Scheduling/CreateUpdateSchedule", "POST")]
    [ServiceStack.Velvobex.Authenticate]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", Security.Models.Roles.SchedulingRoleName)]
    public class CreateUpdateSchedule : UserBoundPortalCommand
    {
        /// <summary>
        /// Declarative validation rejects a null or empty Code before the command is handled.
        /// </summary>
        [ValidateNotEmpty]
        public string Code { get; set; }
        public string Description { get; set; }
        public ScheduleStatus Status { get; set; }
        /// <summary>
        /// Frequency gives the unit of recurrence and FrequencyPeriod the amount; the float allows
        /// fractional periods.
        /// </summary>
        public RecurrenceInterval Frequency { get; set; }
        public float FrequencyPeriod { get; set; }
        /// <summary>
        /// Both dates are optional. Nothing here checks that FinishDate falls after StartDate.
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }
        public DateTimeOffset? FinishDate { get; set; }
        public string Notes { get; set; }
    }
}
