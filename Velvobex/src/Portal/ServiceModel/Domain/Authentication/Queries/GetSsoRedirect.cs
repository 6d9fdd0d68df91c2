/*
 * Parameterless GET request marked NoAuthenticate whose reply is one string in a ScalarResponse.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries
{
    [NoAuthenticate]
    [Route("/Authentication/GetSsoRedirect", "GET")]
    public class GetSsoRedirect : UserBoundPortalQuery<ScalarResponse<string>>
    {
    }
}
