/*
 * Tells whether a property is a plain data entry, a getter or a setter.
 */
namespace Jint.Expressions
{
    public enum PropertyExpressionType
    {
        Data,
        Get,
        Set
    }
}
