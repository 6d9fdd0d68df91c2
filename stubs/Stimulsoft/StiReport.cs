// Stand-in for Stimulsoft.Report.StiReport: the ServiceModel names it only as the result type of a
// server-side interface (IReportService); no code in this repository renders a report with it.
namespace Stimulsoft.Report;

public class StiReport
{
}
