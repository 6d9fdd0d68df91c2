/*
 * The subject and body of one email the portal sends.
 */
namespace Velvobex.Portal.ServiceModel.Types
{
    public class EmailTemplate
    {
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
