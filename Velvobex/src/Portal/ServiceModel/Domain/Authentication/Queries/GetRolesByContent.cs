/*
 * User-bound request listing RoleModel entries for SelectedContentId, with an Assigned flag. It is
 * marked Authenticate but names no required roles.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

[Authenticate]
[Route("/Authentication/GetRolesByContent", "GET")]
public class GetRolesByContent : UserBoundPortalQuery<QueryList<RoleModel>>
{
    #region Declarations

    public bool Assigned { get; set; }
    public string SelectedContentId { get; set; }

    #endregion Declarations
}
