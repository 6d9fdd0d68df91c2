/*
 * Says whether a column links to a child, a parent, or neither.
 */
namespace Velvobex.Portal.ServiceModel.Synchronization
{
    public enum ColumnRelationship
    {
        None,
        Child,
        Parent
    }
    
}
