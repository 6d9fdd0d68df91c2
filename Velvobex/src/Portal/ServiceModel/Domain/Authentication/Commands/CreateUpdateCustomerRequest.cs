/*
 * Carries a customer's full record for creation or update over POST
 * /Authentication/CreateUpdateCustomer. The class is marked with an Authenticate attribute and a
 * RequiresAnyRole attribute listing GodMode and KingMode. It holds only data, with no validation
 * or rules between fields.
 */
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Authentication.Commands;

[Route("/Authentication/CreateUpdateCustomer", "POST")]
[ServiceStack.Velvobex.Authenticate] [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode")]
public class CreateUpdateCustomerRequest : UserBoundPortalCommand
{
    /// <summary>
    /// Holds raw bytes rather than an encoded string.
    /// </summary>
    public byte[] QRCode { get; set; }
    public string Name { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string Address3 { get; set; }
    public string Town { get; set; }
    public string County { get; set; }
    public string PostCode { get; set; }
    public string Telephone { get; set; }
    public string Country { get; set; }
    public string Features { get; set; }
    public bool InTrial { get; set; }
    public bool AutoUserCreation { get; set; }
    /// <summary>
    /// Nullable, and kept separate from the InTrial bool; the class does not link the two.
    /// </summary>
    public DateTime? TrialExpiry { get; set; }
    public string DefaultUserRoles { get; set; }
    /// <summary>
    /// Guid properties here are non-nullable, so an unset AccessKey, TemplateCustomerId or
    /// CancelledBy reads as Guid.Empty.
    /// </summary>
    public Guid AccessKey { get; set; }
    public string PartnerCode { get; set; }
    public bool AutoDeviceAuthorisation { get; set; }
    public string DefaultDeviceConfig { get; set; }
    public string SharingCode { get; set; }
    public bool UserSelfRegistration { get; set; }
    public string UserSelfRegistrationPin { get; set; }
    /// <summary>
    /// Disabled and Cancelled are nullable timestamps, alongside the separate Enabled bool.
    /// </summary>
    public DateTime? Disabled { get; set; }
    public Guid TemplateCustomerId { get; set; }
    public string AppConfig { get; set; }
    public DateTime? Cancelled { get; set; }
    public Guid CancelledBy { get; set; }
    public bool OneUserPerDevice { get; set; }
    public bool CreateContentNavigation { get; set; }
    public string DomainName { get; set; }
    public bool Enabled { get; set; }
    public bool IsNew { get; set; }
}
