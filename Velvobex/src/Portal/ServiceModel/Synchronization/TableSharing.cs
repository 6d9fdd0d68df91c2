namespace Velvobex.Portal.ServiceModel.Synchronization
{
    /// <summary>
    /// Flags tables for automatic direct service calls and/or Socket based querying
    /// </summary>
    public enum TableSharing
    {
        /// <summary>
        /// None is 0, the default, so a table is not shared unless it is set to Full.
        /// </summary>
        None = 0,

        Full = 1
    }
}
