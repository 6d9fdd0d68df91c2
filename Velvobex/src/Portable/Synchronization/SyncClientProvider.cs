/*
 * Enums for sync direction and for which side wins a conflict; DownloadOnly and Unknown are the
 * zero defaults.
 */
using Velvobex.Portable.Models;
using ServiceStack.Text;

namespace Velvobex.Portable.Synchronization
{
    public enum SyncDirection
    {
        DownloadOnly = 0,
        UploadOnly = 1,
        Bidirectional = 2
    }

    public enum SyncConflictRule
    {
        Unknown = 0,
        ServerWins = 1,
        ClientWins = 2
    }
}
