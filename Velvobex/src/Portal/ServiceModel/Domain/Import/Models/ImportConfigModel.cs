/*
 * Read models for import configurations. ImportConfigModel holds the stored fields, a nullable
 * creation time and a nested DataGroupModel. ImportConfigsModel adds a flat DataGroupName for list
 * rows.
 */
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Objects;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Import.Models
{
    public class ImportConfigModel : PortalModel
    {
        public DateTimeOffset ? Created { get; set; }
        public string Name { get; set; }
        public bool IsPublic { get; set; }
        public string Config { get; set; }
        /// <summary>
        /// This is a string here, while CreateUpdateImportConfig takes the same value as a nullable
        /// Guid.
        /// </summary>
        public string DataGroupId { get; set; }
        public DataGroupModel DataGroup { get; set; }
    }

    public class ImportConfigsModel : ImportConfigModel
    {
        public string DataGroupName { get; set; }
    }
}
