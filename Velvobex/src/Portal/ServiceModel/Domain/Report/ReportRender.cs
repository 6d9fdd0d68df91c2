/*
 * Holds one rendered report output with its file name, MIME type, format, cache key and the time
 * after which it expires.
 */
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Report
{
    public class ReportRender 
    {
        public byte[] Output { get; set; }
        public DateTime Expiry { get; set; }
        public string FileName { get; set; }
        public string MimeType { get; set; }
        public string CacheKey { get; set; }
        public string Format { get; set; }
    }
}
