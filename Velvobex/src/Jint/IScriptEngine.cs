/*
 * Script engine contract. It runs script text from a string, char array or reader, optionally
 * unwrapping the result. It sets named parameters and functions, and looks up and calls script
 * functions directly or as tasks. It also debugs with breakpoints and Step and Break events.
 */
using System.Collections.Generic;
using Jint.Debugger;
using System.Threading.Tasks;

namespace Jint
{
    public interface IScriptEngine
    {
        event System.EventHandler<DebugInformation> Step;
        event System.EventHandler<DebugInformation> Break;

        List<BreakPoint> BreakPoints { get; }

        /// <summary>
        /// Setters return the engine itself, so calls can be chained, as in
        /// SetDebugMode(true).SetParameter("x", 1).
        /// </summary>
        IScriptEngine SetDebugMode(bool debugMode);

        bool IsDebugging { get; }

        object Run(string script);
        object Run(char[] script);
        object Run(System.IO.TextReader reader);
        object Run(System.IO.TextReader reader, bool unwrap);

        object Run(string script, bool unwrap);

        IScriptEngine SetParameter(string name, object value);
        IScriptEngine SetParameter(string name, double value);
        IScriptEngine SetParameter(string name, string value);
        IScriptEngine SetParameter(string name, int value);
        IScriptEngine SetParameter(string name, bool value);
        IScriptEngine SetParameter(string name, System.DateTime value);

        bool HasFunction(string name);
        /// <summary>
        /// A function can be passed as a JsFunction or by name; HasFunction checks a name
        /// beforehand.
        /// </summary>
        object CallFunction(Native.JsFunction function, params object[] args);
        object CallFunction(string name, params object[] args);
        object CallFunctionWithScope(Native.JsFunction function, object that, params object[] args);

        IScriptEngine SetFunction(string name, System.Delegate function);

        Expressions.IJintVisitor GetVisitor();

        Task<object> CallFunctionAsync(Native.JsFunction function, params object[] args);
        Task<object> CallFunctionAsync(string name, params object[] args);
    }
}
