using ServiceStack;

using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;

/// <summary>
/// All user roles (system and customer) exist in a single Role table.
/// Main difference is that system roles don't have a customer id
/// </summary>
public class RoleModel : PortalModel
{
    public string Name { get; set; }
    public string Description { get; set; }
    
    /// <summary>
    /// Ensure keeps this filter applied even when other query terms combine with OR.
    /// </summary>
    [QueryDataField(Term = QueryTerm.Ensure)]
    public bool IsSystem { get; set; }

    public Guid? CustomerId { get; set; }
}
