/*
 * Names weekdays with one-letter Descriptions; Monday is 0, unlike DayOfWeek, where Sunday is 0.
 */
using System.ComponentModel;

namespace Velvobex.Portal.ServiceModel.Types.Scheduling;

public enum WeekRecurrence
{
    [Description("M")] Monday,
    [Description("T")] Tuesday,
    [Description("W")] Wednesday,
    [Description("T")] Thursday,
    [Description("F")] Friday,
    [Description("S")] Saturday,
    [Description("S")] Sunday
}
