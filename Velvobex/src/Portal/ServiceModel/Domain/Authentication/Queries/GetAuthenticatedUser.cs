/*
 * Parameterless GET request returning an AuthenticatedUserModel, marked NoAuthenticate rather than
 * Authenticate.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

[NoAuthenticate]
[Route("/Authentication/GetUser", "GET")]
public class GetAuthenticatedUser : IQuery<AuthenticatedUserModel>
{
}
