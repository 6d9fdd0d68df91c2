/*
 * Level record with code, description, integer sort order and data group.
 */
using ServiceStack;

using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class LevelModel : PortalModel
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public int SortOrder { get; set; }

        /// <summary>
        /// Example: Code "L1" and Description "Ground" give "L1 | Ground". A null part concatenates
        /// as empty.
        /// </summary>
        public string DisplayName => Code + " | " + Description;

        /// <summary>
        /// Ensure keeps a data group filter applied even when other filters combine with Or.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string DataGroupId { get; set; }

        public string DataGroupName { get; set; }
    }
}
