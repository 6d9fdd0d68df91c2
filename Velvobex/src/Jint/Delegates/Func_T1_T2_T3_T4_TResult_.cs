/*
 * Delegate of four typed arguments returning a TResult, in Jint.Delegates.
 */
using System;

namespace Jint.Delegates
{
    public delegate TResult Func<T1, T2, T3, T4, TResult>(T1 t1, T2 t2, T3 t3, T4 t4);
}
