/*
 * Delegate writing a property value on a dictionary object.
 */
using Jint.Native;

namespace Jint.Marshal
{
    public delegate void JsSetter(JsDictionaryObject that, JsInstance value);
}
