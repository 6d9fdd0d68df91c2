/*
 * Holds one audit record: a change to a single column of a row in a named table, keyed by
 * ObjectId, with the old and new values as text, the acting user and the time in UTC. Both value
 * fields are declared with the maximum text length.
 */
using System;
using ServiceStack.DataAnnotations;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Audit.Models
{
    public class AuditModel
    {
        public Guid AuditId { get; set; }
        public Guid CustomerId { get; set; }
        public Guid ObjectId { get; set; }
        public Guid UserId { get; set; }
        public UserModel User { get; set; }
        public string TableName { get; set; }
        public string ColumnName { get; set; }
        public DateTime? SecondaryWorkflowProcessed { get; set; }
        [StringLength(StringLengthAttribute.MaxText)]
        public string OldValue { get; set; }
        [StringLength(StringLengthAttribute.MaxText)]
        public string NewValue { get; set; }
        public DateTime AuditDateUtc { get; set; }
    }
}
