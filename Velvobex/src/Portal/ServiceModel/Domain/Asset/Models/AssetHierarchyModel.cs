/*
 * Holds a hierarchy's name, compulsory-flag string and creation time on top of the shared portal
 * model.
 */
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models
{
    public class AssetHierarchyModel : PortalModel
    {
        /// <summary>
        /// Declared with new, so it hides the inherited IsNew, and code holding a PortalModel
        /// reference reads the base member instead.
        /// </summary>
        public new bool IsNew { get; set; }
        public string Name { get; set; }
        public string CompulsoryFlags { get; set; }
        public DateTimeOffset? Created { get; set; }
    }
}
