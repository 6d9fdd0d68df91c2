namespace Antlr.Runtime
{
    /// <summary>
    /// Provides a source of tokens.
    /// </summary>
    public interface ITokenSource
    {
        /// <summary>
        /// Each call advances the source and returns the following token.
        /// </summary>
        IToken NextToken();

        string SourceName { get; }
        string[] TokenNames { get; }
    }
}
