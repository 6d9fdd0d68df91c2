/*
 * Settable initialisation statement and body statement of a for-style loop.
 */
namespace Jint.Expressions;

public interface IForStatement
{
	Statement InitialisationStatement { get; set; }
	Statement Statement { get; set; }
}
