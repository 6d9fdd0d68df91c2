/*
 * Carries the customer fields edited on the admin settings screen: identity, postal address,
 * domain, telephone, provision key and a QR code as raw bytes. It is returned by
 * GetCustomerAdminSettings and has no logic or validation of its own.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Customer.Models;

public class CustomerAdminModel
{
    public bool IsNew { get; set; }
    
    public string CustomerId { get; set; }
    
    public string Name { get; set; }

    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string Address3 { get; set; }
    public string Town { get; set; }
    public string County { get; set; }
    public string PostCode { get; set; }
    public string Country { get; set; }
   
    public string DomainName { get; set; }
    public string Telephone { get; set; }
    public string ProvisionKey { get; set; }
    
    public byte[] QRCode { get; set; }
}
