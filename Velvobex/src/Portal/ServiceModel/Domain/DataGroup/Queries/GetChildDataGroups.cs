using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

/// <summary>
/// The data groups that are (Assigned) or are not (!Assigned) children of the data group
/// DataGroupId; the data group counterpart of GetUsersByDataGroup.
/// </summary>
[Authenticate]
[Route("/DataGroup/GetChildDataGroups", "GET")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator")]
public class GetChildDataGroups : UserBoundPortalQuery<Objects.QueryList<DataGroupModel>>
{
    public bool Assigned { get; set; }
    public string DataGroupId { get; set; }
}
