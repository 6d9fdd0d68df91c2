/*
 * Names recurrence months with single-letter Descriptions for compact display.
 */
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Types.Scheduling;

public enum MonthRecurrence
{
    /// <summary>
    /// Implicit values run January 0 to December 11, one less than DateTime.Month; letters repeat,
    /// so J alone doesn't pick a month.
    /// </summary>
    [Description("J")] January,
    [Description("F")] February,
    [Description("M")] March,
    [Description("A")] April,
    [Description("M")] May,
    [Description("J")] June,
    [Description("J")] July,
    [Description("A")] August,
    [Description("S")] September,
    [Description("O")] October,
    [Description("N")] November,
    [Description("D")] December
}
