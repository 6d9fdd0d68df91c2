namespace Antlr.Runtime.Tree
{
    /// <summary>
    /// How to execute code for node t when a visitor visits node t.  Execute
    /// Pre() before visiting children and execute Post() after visiting children.
    /// </summary>
    public interface ITreeVisitorAction
    {
        /// <summary>
        /// Both take and return an untyped node, so any tree representation fits.
        /// </summary>
        object Pre( object t );
        object Post( object t );
    }
}
