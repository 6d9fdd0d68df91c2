/*
 * Delegate of no arguments returning a TResult, in Jint.Delegates.
 */
using System;

namespace Jint.Delegates
{
    public delegate TResult Func<TResult>();
}
