/*
 * Lists data groups as DataGroupsModel rows, which include TypeName, through AutoQuery Data.
 * Conditions are combined with OR by default, except fields marked Ensure, such as
 * DataGroupTypeId.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Messages;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;

[Authenticate]
[QueryData(DefaultTerm = QueryTerm.Or)]
[Route("/Authentication/GetDataGroups", "GET")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator")]
public class GetDataGroups : QueryData<DataGroupsModel>, IQuery<Objects.QueryList<DataGroupsModel>>, IUserBoundMessage
{
    /// <summary>
    /// Nullable, so a request can leave Scoped unfiltered, or ask for true or false only.
    /// </summary>
    public bool? ScopedFilter { get; set; }
    
    public UserContext Context { get; set; }
}
