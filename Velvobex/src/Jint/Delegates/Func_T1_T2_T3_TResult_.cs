/*
 * Delegate of three typed arguments returning a TResult, in Jint.Delegates.
 */
using System;

namespace Jint.Delegates
{
    public delegate TResult Func<T1, T2, T3, TResult>(T1 t1, T2 t2, T3 t3);
}
