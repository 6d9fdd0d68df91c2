/*
 * Gets and sets values on an object by string name.
 */
namespace Jint;

public interface IDynamicProperty
{
    void SetDynamicValue(string name, object value);
    object GetDynamicValue(string name);
}
