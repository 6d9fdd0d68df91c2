/*
 * Describes a whole customer record as plain properties. It covers identity, address, trial and
 * cancellation state, logos, self-registration and device rules, defaults for new users and
 * devices, sharing and partner codes, and the feature configuration. GetCustomer returns it singly
 * and GetCustomers returns it as a list.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Models;

public class CustomerModel
{
    public string Name { get; set; }

    public string Telephone { get; set; }

    public string ProvisionKey { get; set; }

    public string DomainName { get; set; }

    public bool Enabled { get; set; }
    public bool InTrial { get; set; }

    /// <summary>
    /// Nullable, so a customer can be stored with no expiry date; it is set independently of
    /// InTrial.
    /// </summary>
    public DateTime? TrialExpiry { get; set; }
    
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string Address3 { get; set; }
    public string Town { get; set; }
    public string County { get; set; }
    public string PostCode { get; set; }
    public string Country { get; set; }
    
    public byte[] Logo { get; set; }
    public byte[] LargeLogo { get; set; }
    
    public bool UserSelfRegistration { get; set; }
    /// <summary>
    /// Kept separate from the UserSelfRegistration flag, so a PIN can be stored even while
    /// self-registration is switched off.
    /// </summary>
    public string UserSelfRegistrationPin { get; set; }
    
    public bool AutoDeviceAuthorisation { get; set; }
    
    public bool OneUserPerDevice { get; set; }
    
    public string DefaultDeviceConfig { get; set; }
    
    public string DefaultUserRoles { get; set; }
    
    public string TranslationGroupId { get; set; }

    public string SharingCode { get; set; }
    
    public FeatureConfig Features { get; set; }
    
    public string CustomerId { get; set; }
    public bool IsNew { get; set; }
    public long VisibilityGroupsSetUp { get; set; }
    public string PartnerCode { get; set; }
    /// <summary>
    /// Nullable, so a missing value and a cancellation date are two distinct states.
    /// </summary>
    public DateTime? Cancelled { get; set; }
}
