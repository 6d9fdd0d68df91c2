/*
 * Delegate that takes a DFA, a state number s and an input stream, and returns an int.
 */
namespace Antlr.Runtime
{
	public delegate int SpecialStateTransitionHandler( DFA dfa, int s, IIntStream input );
}
