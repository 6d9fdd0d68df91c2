/*
 * Holds three client-facing settings: two third-party API keys and a catering feature switch.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Configuration.Models
{
	public class ConfigurationModel
	{
		public string ReCAPTCHASiteKey { get; set; }
		public string GoogleMapsApiKey { get; set; }
		public bool CateringEnabled { get; set; }
	}
}
