/*
 * Describes a request that creates or updates a user, carrying identity, the calling user context,
 * the owning customer, name parts, a password with its confirmation, email and the activation
 * link.
 */
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands
{
    public interface IUserCreateUpdateRequest
    {
        string Id { get; set; }

        UserContext Context { get; set; }

        string CustomerId { get; set; }
        string Name { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }

        string FullName { get; set; }

        string Password { get; set; }

        string ConfirmPassword { get; set; }

        string EmailAddress { get; set; }
        string ActivationUrl { get; set; }
    }
}
