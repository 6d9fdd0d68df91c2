/*
 * Carries a data group type's name, description and IsNew marker, on top of the PortalModel base
 * fields.
 */
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;

public class DataGroupTypeModel : PortalModel
{
    public string? Name { get; set; }

    public string? Description { get; set; }
    public bool IsNew { get; set; }
}
