/*
 * Describes one report parameter whose value lives in the string Value. The boolean and date
 * properties parse Value when read and format into it when written. Data carries lookup rows,
 * KeyColumn and ValueColumn name columns within those rows, and List holds key-value pairs.
 */
using Velvobex.Portal.ServiceModel.Objects;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Models
{
    public class ReportParameter : PortalModel
    {
        public string Name { get; set; }
        public string? Description { get; set; }
        public ParameterType Type { get; set; }
        public string? Value { get; set; }
        /// <summary>
        /// A case-sensitive match: bool writes "True" or "False", so only "True" reads back true,
        /// and "true" reads false. The ValueAs views of Value do not travel, so a read-back never
        /// sets Value again from them.
        /// </summary>
        [IgnoreDataMember]
        public bool ValueAsBoolean { get { return Value == "True"; } set { this.Value = value.ToString(); } }
        [IgnoreDataMember]
        public DateTime? ValueAsDateTime {
            get
            {
                // TryParse follows the current culture, and a null, empty or unparsable Value
                // yields null rather than throwing.
                if (DateTime.TryParse(this.Value, out var result))
                    return result;
                else
                    return null;
            } 
            set
            {
                if(value == null)
                {
                    this.Value = null;
                    return;
                }
                // Only the date is kept: a value at 14:30 is stored as its yyyy-MM-dd date, and
                // reading it back gives that date at midnight.
                this.Value = ((DateTime)value).ToString("yyyy-MM-dd");
            }
        }
        [IgnoreDataMember]
        public DateTimeOffset? ValueAsDateTimeOffset
        {
            get
            {
                if (DateTimeOffset.TryParse(this.Value, out var result))
                    return result;
                else
                    return null;
            }
            set
            {
                if (value == null)
                {
                    this.Value = null;
                    return;
                }
                // Time of day and offset are dropped here, so reading back parses the bare date at
                // midnight with the local offset.
                this.Value = ((DateTimeOffset)value).ToString("yyyy-MM-dd");
            }
        }
        public List<ICollection<KeyValuePair<string, object>>> Data { get; set; } // Rows
        public string KeyColumn { get; set; }
        public string? ValueColumn { get; set; } 
        public IEnumerable<KeyValuePair<string, object>>? List { get; set; }
    }
}
