/*
 * Declares the request types for reading roles: one role by id or by name, a filterable list of
 * assignable roles, and the roles tied to a user. Each binds a GET route, and all but GetUserRoles
 * limit callers to a listed set of roles.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Authorisation.Queries;

#region Role

[Route("/Authorisation/RoleById", "GET")]
[Authenticate]
[RequiresAnyRole("GodMode", "KingMode", "User Manager", "Administrator", "Role Manager")]
public class GetRoleById : IQuery<QuerySingleton<RoleModel>>
{
    public string RoleId { get; set; }
    public string CustomerId { get; set; }
}

/// <summary>
/// Same shape as GetRoleById but matched by name, and the allowed roles also include Report
/// Designer.
/// </summary>
[Route("/Authorisation/RoleByName", "GET")]
[Authenticate]
[RequiresAnyRole("GodMode", "KingMode", "User Manager", "Role Manager", "Administrator", "Report Designer")]
public class GetRoleByName : IQuery<QuerySingleton<RoleModel>>
{
    public string Name { get; set; }
    public string CustomerId { get; set; }
}

/// <summary>
/// This call gets all roles which can be assigned to users
/// </summary>
[Route("/Authorisation/Roles", "GET")]
[Authenticate]
[QueryData(DefaultTerm = QueryTerm.Or)]
[RequiresAnyRole("GodMode", "KingMode", "User Manager", "Administrator", "Role Manager")]
public class GetRoles : QueryData<RoleModel>, IUserBoundQuery<QueryList<RoleModel>>
{
    /// <summary>
    /// GetRoles inherits AutoQuery Data filters over RoleModel, and the class-level Or term joins
    /// them, so Name and Description match if either does. IsSystem's Ensure term is still always
    /// applied on top.
    /// </summary>
    public UserContext Context { get; set; }
    public string SystemRoleFilter { get; set; }
}
#endregion Role

#region Get User Roles

/// <summary>
/// Only Authenticate applies here, so any signed-in user may call it without a role check.
/// </summary>
[Route("/Authorisation/Roles/User", "GET")]
[Authenticate]
public class GetUserRoles : IQuery<QueryList<RoleModel>>
{
    public bool ShowSystem { get; set; }

    [Ignore]
    public string CustomerId { get; set; }
}
#endregion Get User Roles
