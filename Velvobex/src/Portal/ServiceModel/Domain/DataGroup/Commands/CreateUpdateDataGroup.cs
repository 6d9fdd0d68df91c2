/*
 * A POST command that creates or updates a data group for the calling user. It carries the group's
 * name, type, description and Scoped flag, and four optional lists that assign or unassign users
 * and child data groups in one request.
 */
using System.Collections.Generic;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;

[Authenticate]
[Route("/DataGroup/CreateUpdateDataGroup", "POST")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator")]
public class CreateUpdateDataGroup : UserBoundPortalCommand
{
    /// <summary>
    /// Attribute validation rejects a missing or empty name and any name longer than 256
    /// characters.
    /// </summary>
    [ValidateNotEmpty]
    [ValidateMaximumLength(256)]
    public string? Name { get; set; }
    
    public string? DataGroupTypeId { get; set; }
    
    /// <summary>
    /// May be omitted, but if it is given it cannot exceed 256 characters.
    /// </summary>
    [ValidateMaximumLength(256)]
    public string? Description { get; set; }
    
    /// <summary>
    /// All four lists are nullable, so a caller can send only the changes it needs.
    /// </summary>
    public List<UserModel>? UsersToAssign { get; set; }
    
    public List<UserModel>? UsersToUnassign { get; set; }
    
    public List<DataGroupModel>? ChildDataGroupsToAssign { get; set; }
    
    public List<DataGroupModel>? ChildDataGroupsToUnassign { get; set; }
    
    public bool Scoped { get; set; }
}
