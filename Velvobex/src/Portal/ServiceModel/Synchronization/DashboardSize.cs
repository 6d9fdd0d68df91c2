/*
 * Sizes a dashboard as small, medium or large, numbered 1 to 3.
 */
namespace Velvobex.Portal.ServiceModel.Synchronization;

public enum DashboardSize
{
    Small = 1,
    Medium = 2,
    Large = 3
}
