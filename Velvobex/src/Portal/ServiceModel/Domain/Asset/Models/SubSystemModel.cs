/*
 * Describes a sub-system by key, name and code beneath a system and a hierarchy. AutoForm ties the
 * model to GetSubSystemById for loading and CreateUpdateSubSystem for saving. AutoFormProperty
 * numbers Key, Name and Code 1 to 3, while HierarchyId and SystemId carry no such attribute.
 */
using Velvobex.Portal.ServiceModel.Attributes;
using ServiceStack;
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Domain.Asset.Commands;
using Velvobex.Portal.ServiceModel.Domain.Asset.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models
{
    [Description("Sub System")]
    [AutoForm<SubSystemModel, GetSubSystemById, CreateUpdateSubSystem>]
    public class SubSystemModel : PortalModel
    {
        [AutoFormProperty(1, 1)]
        public string Key { get; set; }

        [AutoFormProperty(2, 2)]
        public string Name { get; set; }

        [AutoFormProperty(3, 3)]
        public string Code { get; set; }

        public string HierarchyId { get; set; }
        public string SystemId { get; set; }
    }
}
