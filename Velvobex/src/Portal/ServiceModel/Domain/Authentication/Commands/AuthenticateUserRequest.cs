/*
 * Carries sign-in input for a named provider. Each of the three constructors fills a different
 * subset of the nullable fields and leaves the rest null.
 */
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[NoAuthenticate]
public class AuthenticateUserRequest : PortalCommand
{
    public AuthenticateUserRequest(string provider, string emailAddress, string password, string code)
    {
        this.Provider = provider;
        this.EmailAddress = emailAddress;
        this.Password = password;
        this.Code = code;
    }

    /// <summary>
    /// Same as the four-argument form, but Code stays null.
    /// </summary>
    public AuthenticateUserRequest(string provider, string emailAddress, string password)
    {
        this.Provider = provider;
        this.EmailAddress = emailAddress;
        this.Password = password;
    }

    /// <summary>
    /// Sets only Provider and Uri, so EmailAddress, Password and Code stay null.
    /// </summary>
    public AuthenticateUserRequest(string provider, string uri)
    {
        this.Provider = provider;
        this.Uri = uri;
    }

    /// <summary>
    /// Provider is the only non-nullable property, and every constructor sets it.
    /// </summary>
    public string Provider { get; set; }
    public string? EmailAddress { get; set; }
    public string? Password { get; set; }
    public string? Uri { get; set; }
    public string? Code { get; set; }
}
