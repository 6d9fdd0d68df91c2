/*
 * Declares the POST endpoint, marked NoAuthenticate, that receives a SAML response and relay state
 * and returns nothing. Its validator defines no rules.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[NoAuthenticate]
[Route("/Login/SamlConsume", "POST")]
public class SamlConsume : UserBoundPortalQuery<object>, IReturnVoid
{
    public string RelayState { get; set; }
    public string SAMLResponse { get; set; }

    /// <summary>
    /// Ignore, from ServiceStack.DataAnnotations, tells OrmLite to skip CustomerId when it maps
    /// this type.
    /// </summary>
    [Ignore] public string CustomerId { get; set; }
}

public class SamlConsumeValidator : AbstractValidator<SamlConsume>
{
    public SamlConsumeValidator()
    {
    }
}
