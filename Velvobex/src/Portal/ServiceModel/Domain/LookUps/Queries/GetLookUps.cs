using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.LookUps.Queries;

/// <summary>
/// The look-ups grid. Scoped asks for the look-ups within the caller's data-group scope.
/// </summary>
[Route("/LookUp/GetLookUps", "GET")]
[Authenticate]
[RequiresAnyRole(new string[] { "Administrator", "GodMode", "KingMode", "Data Administrator" })]
public class GetLookUps : QueryData<LookUpsModel>, IQuery<QueryList<LookUpsModel>>, IUserBoundMessage
{
    public bool Scoped { get; set; }

    public UserContext Context { get; set; }
}
