/*
 * Plain data classes describing tables, their columns and per-column exporters. Inheritance adds
 * customer-scoped tables and exporter failure records on top of these.
 */
using Velvobex.Portable.Serialization;
using Velvobex.Portable.Synchronization;
using System;

namespace Velvobex.Portable.Models
{
    public class Column
    {
        public Guid ColumnId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public string DataType { get; set; }
        public int? Length { get; set; }
        public int? Precision { get; set; }
        
        public Guid TableId { get; set; }
        /// <summary>
        /// Null when the column does not refer to another table.
        /// </summary>
        public Guid? ReferenceTableId { get; set; }

        public bool IsKey { get; set; }
        public bool IsDefaultValueExpression { get; set; }
        public bool IsIndexed { get; set; }

        public SyncConflictRule ConflictRule { get; set; }

        public ColumnRelationship Relationship { get; set; }
        
        public bool AuditOnCreation { get; set; }

        /// <summary>
        /// Returns Name; a null Name formats as an empty string.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}", Name);
        }
    }
    
    public class ColumnExporter
    {
        public Guid ColumnExporterId { get; set; }

        public string ColumnName { get; set; }
        public string TableName { get; set; }

        public Guid CustomerId { get; set; }

        
        /// <summary>
        /// The provider type and its configuration are kept as strings, and this code does not read
        /// or interpret them.
        /// </summary>
        public string ProviderType { get; set; }
        
        public string ProviderConfiguration { get; set; }

        public bool ExecuteOnGateway { get; set; }

        public int SortOrder { get; set; }

        public bool Enabled { get; set; }
    }
    
    /// <summary>
    /// Adds to an exporter's settings the instance it failed on, the reason, and a failure count.
    /// </summary>
    public class ColumnExporterFailure : ColumnExporter
    {
        public Guid InstanceId { get; set; }
        public string FailureReason { get; set; }
        public int Failures { get; set; }
    }
    
    public class Table
    {
        public Guid TableId { get; set; }

        public SyncDirection Direction { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// A format string for keys, carried as data; this code does not apply it.
        /// </summary>
        public string KeyFormat { get; set; }

        public bool ShowOnDashboard { get; set; }
        public int DashboardOrder { get; set; }
        public DashboardSize DashboardSize { get; set; }

        public override string ToString()
        {
            return string.Format("{0}", Name);
        }
    }
    
    /// <summary>
    /// Adds customer-level switches to a table; RequiredFields is a single string, not a list.
    /// </summary>
    public class CustomerTable : Table
    {
        public Guid CustomerId { get; set; }

        public bool EnableIntegration { get; set; }
        public string RequiredFields { get; set; }
        public bool EnableDataEdit { get; set; }
        public bool EnableAuditOverride { get; set; }
        public bool EnableAuditGateway { get; set; }
        public bool IsVisible { get; set; }
        public TableSharing EnableSharing { get; set; }
    }
}
