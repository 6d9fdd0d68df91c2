/*
 * A user-bound GET request that returns a QueryList of data groups for the user in SelectedUserId.
 * The Assigned flag and the GetChildren flag are passed alongside it. It is open to five roles,
 * which include User Manager and Data Group Manager.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

[Authenticate]
[Route("/DataGroup/GetDataGroupsByUser", "GET")]
[RequiresAnyRole("Administrator", "GodMode", "User Manager", "KingMode", "Data Group Manager")]
public class GetDataGroupsByUser : UserBoundPortalQuery<Objects.QueryList<DataGroupModel>>
{
    public bool Assigned { get; set; }
    public string? SelectedUserId { get; set; }
    public bool GetChildren { get; set; }

    public GetDataGroupsByUser()
    {
    }
}
