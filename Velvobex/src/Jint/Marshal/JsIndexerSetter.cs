/*
 * Delegate writing a value into an object at a script index.
 */
using Jint.Native;

namespace Jint.Marshal
{
    public delegate void JsIndexerSetter(JsInstance that, JsInstance index, JsInstance value);
}
