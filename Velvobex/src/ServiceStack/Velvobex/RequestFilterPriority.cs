/*
 * Negative priorities place these ahead of other filters, and lower runs earlier, so
 * authentication precedes role and then permission checks.
 */
using ServiceStack;

namespace ServiceStack.Velvobex;

public enum RequestFilterPriority
{
    Authenticate = -100,
    RequiredRole = -90,
    RequiredPermission = -80
}
