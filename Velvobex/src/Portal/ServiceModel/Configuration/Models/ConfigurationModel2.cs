/*
 * Configuration model holding a reCAPTCHA site key and a Google Maps API key.
 */
namespace Velvobex.Portal.ServiceModel.Configuration.Models;

public class ConfigurationModel2 {
    public string ReCAPTCHASiteKey { get; set; }
    public string GoogleMapsApiKey { get; set; }
}
