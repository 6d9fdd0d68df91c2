/*
 * User-bound request listing RoleModel entries for SelectedResourceId, with an Assigned flag.
 * Callers must be authenticated and hold GodMode, KingMode, ReportDesigner or Administrator.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

[Authenticate]
[RequiresAnyRole(Role.RoleNames.GodMode, Role.RoleNames.KingMode, Role.RoleNames.ReportDesigner, Role.RoleNames.Administrator)]
[Route("/Authentication/GetRolesByResource", "GET")]
public class GetRolesByResource : UserBoundPortalQuery<QueryList<RoleModel>>
{
    #region Declarations

    public bool Assigned { get; set; }
    public string SelectedResourceId { get; set; }

    #endregion Declarations
}
