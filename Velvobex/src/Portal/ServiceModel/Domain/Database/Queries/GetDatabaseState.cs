using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Queries;

/// <summary>
/// An unauthenticated, parameterless GET request that returns the DatabaseStateModel.
/// </summary>
[Route("/Database/GetDatabaseState", "GET")]
[NoAuthenticate]
public class GetDatabaseState : IQuery<DatabaseStateModel>
{
}
