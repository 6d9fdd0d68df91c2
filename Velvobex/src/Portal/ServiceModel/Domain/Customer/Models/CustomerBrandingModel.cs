/*
 * Holds a customer's branding, which is three logo images as byte arrays plus foreground and
 * background colours, together with the setting key it is stored under.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Customer.Models;

public class CustomerBrandingModel
{
    /// <summary>
    /// The name of the customer setting that this model is read from and written to, so every place
    /// that loads or saves branding must use this same key.
    /// </summary>
    public const string CustomerSettingKey = "CustomerBranding";
    
    public byte[] Logo { get; set; }
    public byte[] LargeLogo { get; set; }
    public byte[] ReportLogo { get; set; }
    /// <summary>
    /// New instances start with these hex colour strings, so a customer with no saved colours still
    /// gets usable values.
    /// </summary>
    public string ForegroundColor { get; set; } = "#4EE4FE";
    public string BackgroundColor { get; set; } = "#F6F6F6";
}
