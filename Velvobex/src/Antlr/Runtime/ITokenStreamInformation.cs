/*
 * Exposes a token stream's last token, last real token and maximum look-behind.
 */
using System;

namespace Antlr.Runtime
{
    public interface ITokenStreamInformation
    {
        IToken LastToken { get; }
        IToken LastRealToken { get; }
        Int32 MaxLookBehind { get; }
    }
}
