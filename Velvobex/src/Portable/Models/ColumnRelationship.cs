using Velvobex.Portable.Database;
using ServiceStack;

namespace Velvobex.Portable.Models
{
    /// <summary>
    /// This describes how a contained column relates to the model it sits in. None is the default.
    /// </summary>
    public enum ColumnRelationship
    {
        None = 0, // Basically treat this contained column as a separate entity.
        /// <summary>
        /// Model is the client object (thought the parent) that the current column is a member of.
        /// </summary>
        Child = 1,
        /// <summary>
        /// Model is the client object that should contain the current column.
        /// </summary>
        Parent = 2,
    }
}
