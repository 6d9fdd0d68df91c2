/*
 * Delegate that builds an object from the global object and script arguments.
 */
using Jint.Native;

namespace Jint.Marshal
{
	public delegate object ConstructorImpl(IGlobal global, JsInstance[] parameters);
}
