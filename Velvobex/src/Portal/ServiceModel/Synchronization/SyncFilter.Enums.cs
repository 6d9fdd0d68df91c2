/*
 * Sets the sync direction and how filter conditions compare and group.
 */
namespace Velvobex.Portal.ServiceModel.Synchronization
{
    /// <summary>
    /// Numbered implicitly from 0, unlike the two enums below, which start at 1.
    /// </summary>
    public enum SyncDirection
    {
        DownloadOnly,
        UploadOnly,
        Bidirectional,
    }

    public enum SyncFilterGroupOperator
    {
        And = 1,
        Or = 2
    }

    public enum SyncFilterOperator
    {
        Equal = 1,
        GreaterThan = 2,
        LessThan = 3,
        GreaterThanEqual = 4,
        LessThanEqual = 5,
        NotEqual = 6,
        Is = 7,
        Like = 8
    }
}
