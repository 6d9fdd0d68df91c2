using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Types.Scheduling;
using Newtonsoft.Json;
using ServiceStack;
using ServiceStack.DataAnnotations;
using System;
using System.Xml.Serialization;

namespace Velvobex.Portal.ServiceModel.Domain.Scheduling.Models
{
    public class ScheduleModel : PortalModel
    {
        /// <summary>
        /// Schedule Code - free text name of schedule
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Schedule Description - free text description of schedule
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Last date the schedule ran (can be null)
        /// </summary>
        public DateTimeOffset? LastDate { get; set; }

        /// <summary>
        /// Next date the schedule will run (can be null) 
        /// </summary>
        public DateTimeOffset? NextDate { get; set; }

        /// <summary>
        /// Frequency of schedule e.g. Monthly, Yearly
        /// </summary>
        public RecurrenceInterval Frequency { get; set; }

        /// <summary>
        /// Frequency Period e.g. 2 (frequency)
        /// </summary>
        public float FrequencyPeriod { get; set; }

        /// <summary>
        /// Release period i.e. release at start of period i.e. month. If 0 then released on day
        /// </summary>
        public int ReleasePeriod { get; set; }

        /// <summary>
        /// Reference to template
        /// Typical template could be audits e.g. Area Inspection, Monthly Audit etc..
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string SurveyTemplateId { get; set; }

        /// <summary>
        /// Record Restriction
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public ScheduleStatus Status { get; set; }

        /// <summary>
        /// Last user to change schedule record (usually None (guid.Empty) - handheld does not assign user id in any way)
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Stability key used for syncing.
        /// </summary>
        public int KeyInt { get; set; }

        /// <summary>
        /// Currently unused.
        /// </summary>
        public long KeyLong { get; set; }

        /// <summary>
        /// Guid key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
		/// String representation of datetime processed
		/// </summary>
		public string Processed { get; set; }

        /// <summary>
        /// DateTime it was processed.
        /// </summary>
        public DateTime? ProcessedDate { get; set; }

        /// <summary>
        /// String representation of datetime exported
        /// </summary>
        public string Export { get; set; }

        /// <summary>
        /// DateTime it was exported.
        /// </summary>
        public DateTime? ExportDate { get; set; }

        /// <summary>
        /// Client user defined field.
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Client user defined field.
        /// </summary>
        public string Group { get; set; }

        /// <summary>
        /// Owning customer.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Client stability key.
        /// Sets default schedule value.
        /// </summary>
        public string KeyGuid { get; set; }

        /// <summary>
        /// Schedule importance weighting between 0-1.
        /// </summary>
        public float ScheduleClass { get; set; }

        /// <summary>
		/// The duration this schedule should last 
		/// </summary>
		public float Duration { get; set; }

        /// <summary>
        /// Defualts schedule to a certain frequency.
        /// </summary>
        public string FrequencyKey { get; set; }

        /// <summary>
        /// How many times the schedule Should occur.
        /// </summary>
        public int? Occurrences { get; set; }

        /// <summary>
        /// The last date the schedule should occur.
        /// </summary>
        public DateTimeOffset? FinishDate { get; set; }

        /// <summary>
        /// The Start date the schedule should occur.
        /// </summary>
        public DateTimeOffset? StartDate { get; set; }

        /// <summary>
		/// What time of day the schedule should kick off.
		/// </summary>
		public TimeSpan? StartTime { get; set; }

        /// <summary>
		/// More schedule information.
		/// </summary>
		public string Notes { get; set; }

        /// <summary>
        /// Data Group that the record is in.
        /// </summary>
        public string DataGroupId { get; set; }
    }

    /// <summary>
    /// Schedule with its item type, item ids and template name added for listing results.
    /// </summary>
    public class SchedulesModel : ScheduleModel
    {
        /// <summary>
        /// Schedule item type, e.g Assets.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public ScheduleItemTypes ScheduleItemType { get; set; }

        /// <summary>
        /// Schedule item Id references .
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public System.Collections.Generic.List<string> ScheduleItemIds { get; set; }

        /// <summary>
        /// The name of the survey template associated with the schedule.
        /// </summary>
        public string SurveyTemplateName { get; set; }
    }
}
