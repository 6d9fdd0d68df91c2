/*
 * Event data for report rendering: a status text and a progress number, with a cache key when one
 * is given, or an error message on failure.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Report
{
    public class RenderReportEventArgs : EventArgs
    {
        public string ReportCacheKey { get; }
        public string Status { get; }
        public string? ErrorMessage { get; set; }
        public int Progress { get; }

        /// <summary>
        /// A failure leaves ReportCacheKey null and Progress at 0.
        /// </summary>
        public RenderReportEventArgs(Exception ex)
        {
            Progress = 0;
            Status = "Failed";
            ErrorMessage = ex.Message;
        }

        public RenderReportEventArgs(string status, int progress, string reportCacheKey = null)
        {
            Status = status;
            Progress = progress;
            ReportCacheKey = reportCacheKey;
        }
    }
}
