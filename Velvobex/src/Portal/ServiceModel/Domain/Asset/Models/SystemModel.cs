/*
 * System model tied to the GetSystemById query and the CreateUpdateSystem command through
 * AutoForm.
 */
using System.ComponentModel;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Asset.Commands;
using Velvobex.Portal.ServiceModel.Domain.Asset.Queries;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models;

[AutoForm<SystemModel, GetSystemById, CreateUpdateSystem>]
[Description("System")]
public class SystemModel : PortalModel {
    /// <summary>
    /// Key, Name and Code take orders 1, 2 and 3 on rows 1, 2 and 3; HierarchyId has no
    /// AutoFormProperty.
    /// </summary>
    [AutoFormProperty(1, 1)]
    public string Key { get; set; }

    [AutoFormProperty(2, 2)]
    public string Name { get; set; }

    [AutoFormProperty(3, 3)]
    public string Code { get; set; }

    public string HierarchyId { get; set; }
}
