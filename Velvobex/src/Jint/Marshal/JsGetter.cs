/*
 * Delegate reading a property value from a dictionary object.
 */
using Jint.Native;

namespace Jint.Marshal
{
	public delegate JsInstance JsGetter(JsDictionaryObject that);
}
