/*
 * Six boolean time-recording switches, such as mandatory project or picture and web timesheets and
 * expenses. Each defaults to false.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Customer.Models;

public class TimexConfig
{
    public bool ProjectMandatory { get; set; }
    public bool PictureMandatory { get; set; }
    public bool ExpenseMileage { get; set; }
    public bool LockedStartStopTime { get; set; }
    public bool WebTimeSheets { get; set; }
    public bool WebExpenses { get; set; }
}
