/*
 * Sub system type models: a light form model, and a full model that adds costs, life expectancy,
 * thresholds and settings. The AutoForm attribute ties the light model to the GetSubSystemTypeById
 * query and the CreateUpdateSubSystemType command.
 */
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Asset.Commands;
using Velvobex.Portal.ServiceModel.Domain.Asset.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using System;
using System.ComponentModel;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models;

[AutoForm<SubSystemTypeModelLight, GetSubSystemTypeById, CreateUpdateSubSystemType>]
[Description("Sub System Type")]
public class SubSystemTypeModelLight : PortalModel {
    /// <summary>
    /// All four form properties share order 1 and differ only by row: Key 1, Name 2, Code 3 and
    /// SearchText 4.
    /// </summary>
    [AutoFormProperty(1, 1)]
    public string Key { get; set; }

    [AutoFormProperty(1, 2)]
    public string Name { get; set; }

    [AutoFormProperty(1, 3)]
    public string Code { get; set; }

    /// <summary>
    /// These ids and flags carry no AutoFormProperty.
    /// </summary>
    public string HierarchyId { get; set; }
    public string SystemId { get; set; }
    public string SubSystemId { get; set; }
    public bool IsGrouped { get; set; }
    public string DefaultCompulsoryFlags { get; set; }

    [AutoFormProperty(1, 4)]
    public string SearchText { get; set; }
}

/// <summary>
/// Full model that inherits every light field; none of its added fields has an AutoFormProperty.
/// </summary>
public class SubSystemTypeModel : SubSystemTypeModelLight {
    public string LabelPosition { get; set; }
    /// <summary>
    /// Nullable values let a field be absent rather than zero or false.
    /// </summary>
    public decimal? LifeExpectancy { get; set; }
    public decimal? ReplacementCost { get; set; }
    public string MaintenanceScope { get; set; }
    public string Config { get; set; }
    public bool? ShowWarning { get; set; }
    public Guid? UoMId { get; set; }
    public decimal? RepairCost { get; set; }
    public decimal? LifeExpectancyUpper { get; set; }
    public decimal? ItemSizingDefaultValue { get; set; }
    public string ItemSizing { get; set; }
    public decimal? LowerThreshold { get; set; }
    public decimal? UpperThreshold { get; set; }
}
