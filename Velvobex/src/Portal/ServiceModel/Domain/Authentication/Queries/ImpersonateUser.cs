/*
 * GodMode-only GET request naming SelectedUserId, answered with a single string in a
 * ScalarResponse.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;

[Authenticate,
 RequiresAnyRole(Role.RoleNames.GodMode),
 Route("/Authentication/GetUserImpersonation","GET")]
public class ImpersonateUser: IQuery<ScalarResponse<string>>
{

    public string SelectedUserId { get; set; }

    /// <summary>
    /// Carries Ignore from ServiceStack.DataAnnotations, unlike SelectedUserId.
    /// </summary>
    [Ignore]
    public string CustomerId { get; set; }

}
