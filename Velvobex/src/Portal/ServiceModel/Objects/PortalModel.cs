/*
 * The base model: a string Id, an IsNew flag, and StringId for IIdSource.
 */
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Objects
{
    /// <summary>Base of the portal's models.</summary>
    public class PortalModel : IdSource<string>, IIdSource
    {
        public bool IsNew { get; set; }

        /// <summary>
        /// Ignore keeps this copy of Id out of OrmLite's columns.
        /// </summary>
        [Ignore]
        public string StringId => Id;
    }
}
