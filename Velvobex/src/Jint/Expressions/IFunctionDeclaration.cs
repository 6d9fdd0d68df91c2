/*
 * Settable name, parameter name list and body statement of a function declaration.
 */
using System.Collections.Generic;

namespace Jint.Expressions;

public interface IFunctionDeclaration
{
	string Name { get; set; }
	List<string> Parameters { get; set; }
	Statement Statement { get; set; }
}
