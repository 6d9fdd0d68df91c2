/*
 * Declares the authenticated POST /Authentication/UploadProfilePicture command for four listed
 * roles. It declares no fields beyond those that UserBoundPortalCommand provides.
 */
using ServiceStack;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands
{
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Authentication/UploadProfilePicture", "POST")]
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Administrator", "User Manager")]
    public class UploadProfilePicture
        : UserBoundPortalCommand
    {
    }
}
