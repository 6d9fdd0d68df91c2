/*
 * Declares the POST request that updates a customer's settings, restricted to authenticated
 * callers holding GodMode or KingMode. Its rules are written as ServiceStack declarative
 * validation attributes on the properties. Name, DomainName, ProvisionKey and TrialExpiry must be
 * non-empty, and several text fields have length caps. It also carries trial and enablement state,
 * logos, feature configuration, and defaults for self-registration and devices.
 */
using System;
using FluentValidation;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[Route("/Authentication/UpdateCustomer", "POST")]
[ServiceStack.Velvobex.Authenticate]
[ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode")]
public class UpdateCustomerRequest : UserBoundPortalCommand
{
    [ValidateNotEmpty]
    [ValidateMaximumLength(256)]
    public string Name { get; set; }
    /// <summary>
    /// DomainName must be present but has no length cap here.
    /// </summary>
    [ValidateNotEmpty]
    public string DomainName { get; set; }
    [ValidateMaximumLength(64)]
    public string Telephone { get; set; }
    [ValidateNotEmpty]
    [ValidateMaximumLength(32)]
    public string ProvisionKey { get; set; }

    public bool Enabled { get; set; }
    public bool InTrial { get; set; }
    /// <summary>
    /// This rule has no condition, so TrialExpiry must be set even when InTrial is false.
    /// </summary>
    [ValidateNotEmpty]
    public DateTime? TrialExpiry { get; set; }
    public DateTime? Disabled { get; set; }
    public byte[] Logo { get; set; }
    public byte[] LargeLogo { get; set; }
    public FeatureConfig Features { get; set; }
    public bool UserSelfRegistration { get; set; }
    [ValidateMaximumLength(8)]
    public string UserSelfRegistrationPin { get; set; }
    public string DefaultUserRoles { get; set; }
    public bool AutoDeviceAuthorisation { get; set; }
    public bool OneUserPerDevice { get; set; }
    /// <summary>
    /// DefaultDeviceConfig allows up to 2048 characters, the largest cap in this request.
    /// </summary>
    [ValidateMaximumLength(2048)]
    public string DefaultDeviceConfig { get; set; }
    public Guid? TranslationGroupId { get; set; }
    [ValidateMaximumLength(32)]
    public string SharingCode { get; set; }    
    public bool UsePortal { get; set; }
}
