/*
 * Delegate running a script method from the global object, the target and an argument array.
 */
using Jint.Native;

namespace Jint.Marshal;
public delegate JsInstance JsMethodImpl(IGlobal global, JsInstance that, JsInstance[] arguments);
