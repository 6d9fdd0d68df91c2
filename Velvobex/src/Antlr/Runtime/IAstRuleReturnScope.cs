/*
 * Interfaces for what a parser rule returns: its start and stop, and for tree-building rules the
 * tree as well. The generic forms use new to give the same members a typed result.
 */
namespace Antlr.Runtime
{
    public interface IRuleReturnScope
    {
        object Start { get; }
        object Stop { get; }
    }

    public interface IRuleReturnScope<TLabel> : IRuleReturnScope
    {
        new TLabel Start { get; }
        new TLabel Stop { get; }
    }

    public interface IAstRuleReturnScope : IRuleReturnScope
    {
        object Tree { get; }
    }

    public interface IAstRuleReturnScope<TAstLabel> : IAstRuleReturnScope, IRuleReturnScope
    {
        new TAstLabel Tree { get; }
    }
}
