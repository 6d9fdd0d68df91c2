/*
 * Chooses whether a database connection is read-write or read-only.
 */
namespace Velvobex.Portal.ServiceInterface.Types;
public enum DbConnectionType
{
    ReadWrite = 1,

    Read = 2
}
