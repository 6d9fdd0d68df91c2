/*
 * Visitor state seen by running code: debug flag, current result, call target, globals, services
 * and returned value, with Return and ExecuteFunction to run a function.
 */
using System;
using Jint.Native;

namespace Jint.Expressions;

public interface IJintVisitor
{
	bool DebugMode { get; }

	JsInstance Result { get; set; }

	JsDictionaryObject CallTarget { get; }

	IGlobal Global { get; }

	IServiceProvider ServiceProvider { get; }

	JsInstance Returned { get; }

	JsInstance Return(JsInstance result);

	void ExecuteFunction(JsFunction function, JsDictionaryObject _this, JsInstance[] _parameters);
}
