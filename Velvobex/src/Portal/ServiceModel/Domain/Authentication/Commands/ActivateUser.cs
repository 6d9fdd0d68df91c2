/*
 * Request with no fields of its own that ServiceStack routes to POST /Authentication/ActivateUser.
 */
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[NoAuthenticate]
[Route("/Authentication/ActivateUser", "POST")]
public class ActivateUser : PortalCommand
{
}
