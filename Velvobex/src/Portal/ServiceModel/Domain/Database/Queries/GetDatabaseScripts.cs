using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Queries;

/// <summary>
/// An unauthenticated, parameterless GET request that returns a DatabaseScriptsModel listing
/// scripts to execute and scripts executed.
/// </summary>
[Route("/Database/GetDatabaseScripts", "GET")]
[NoAuthenticate]
public class GetDatabaseScripts : IQuery<DatabaseScriptsModel>
{
}
