/*
 * Lists user registration outcomes; numbering starts at 1, so zero is unnamed.
 */
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Models
{
    public enum UserStatus
    {
        Registered = 1,

        Accepted = 2,

        Declined = 3,

        Banned = 4
    }
}
