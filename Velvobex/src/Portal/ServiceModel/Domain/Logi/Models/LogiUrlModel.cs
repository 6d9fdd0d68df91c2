/*
 * Reply shape for a report-link request, holding either an error text or the link, IP and
 * secure-key link.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Logi.Models;

public class LogiUrlModel
{
	public string Error { get; set; }

	public string Url { get; set; }

	public string IP { get; set; }

	public string SecureKeyUrl { get; set; }
}
