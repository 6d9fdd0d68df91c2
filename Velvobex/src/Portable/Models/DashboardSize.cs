/*
 * Enumerates three dashboard sizes numbered 1 to 3, so a default value of 0 names no size.
 */
namespace Velvobex.Portable.Models
{
    public enum DashboardSize
    {
        Small = 1,
        Medium = 2,
        Large = 3
    }
}
