using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;
using Velvobex.Portal.ServiceModel.Messages;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Queries;

/// <summary>
/// A GodMode-only, user-bound GET request that returns the SchemaModel tree. It carries a QueryData
/// attribute with DefaultTerm Or but does not derive from QueryData.
/// </summary>
[Authenticate]
[QueryData(DefaultTerm = QueryTerm.Or)]
[Route("/Table/GetSchema", "GET")]
[RequiresAnyRole("GodMode")]
public class GetSchema : IUserBoundMessage, IQuery<SchemaModel>
{
    public UserContext Context { get; set; }
}
