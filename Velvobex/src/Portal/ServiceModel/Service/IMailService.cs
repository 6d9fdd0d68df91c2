/*
 * Sends email, with optional HTML body, one attachment and cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Service
{
    public interface IMailService
    {
        /// <summary>
        /// This overload takes a typed Email; the next one takes addresses as a single string.
        /// </summary>
        Task SendEmailAsync(Email toAddress, string subject, string content, bool isHtml = false, Attachment attachment = null, CancellationToken token = default(CancellationToken));

        Task SendEmailAsync(string toAddresses, string subject, string content, bool isHtml = false, Attachment attachment = null, CancellationToken token = default(CancellationToken));
    }
}
