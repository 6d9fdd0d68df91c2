/*
 * Carries a data group's name, description, type id, Scoped flag and an IsNew marker, on top of
 * the fields inherited from PortalModel.
 */
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;

public class DataGroupModel : PortalModel
{
    public string? Name { get; set; }

    public string? Description { get; set; }

    /// <summary>
    /// Uses AutoQuery's Ensure term, which always applies this field's condition, even when the
    /// query's default term is Or.
    /// </summary>
    [QueryDataField(Term = QueryTerm.Ensure)]
    public string? DataGroupTypeId { get; set; }
    public bool IsNew { get; set; }
    
    public bool Scoped { get; set; }
}
