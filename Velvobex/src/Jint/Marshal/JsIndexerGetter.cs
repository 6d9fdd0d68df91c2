/*
 * Delegate reading a value from an object at a script index.
 */
using Jint.Native;

namespace Jint.Marshal
{
    public delegate JsInstance JsIndexerGetter(JsInstance that, JsInstance index);
}
