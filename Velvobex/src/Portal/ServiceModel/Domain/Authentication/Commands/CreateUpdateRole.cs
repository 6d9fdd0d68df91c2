/*
 * Declares the POST request that creates or updates a role. It is limited to authenticated callers
 * holding any of four listed roles.
 */
using System.Collections.Generic;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Report.Models;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[Route("/Authentication/CreateUpdateRole", "POST")]
[ServiceStack.Velvobex.Authenticate]
[ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Administrator", "Role Manager")]
public class CreateUpdateRole : UserBoundPortalCommand
{
    public string Name { get; set; }
    public string Description { get; set; }
    public bool IsSystem { get; set; }
    /// <summary>
    /// Users and reports each have separate assign and unassign lists, so one call can change role
    /// membership in both directions.
    /// </summary>
    public List<UserModel> UsersToAssign { get; set; }
    public List<UserModel> UsersToUnassign { get; set; }
    public List<ReportModel> ReportsToAssign { get; set; }
    public List<ReportModel> ReportsToUnassign { get; set; }
}
