/*
 * Delegate of two typed arguments returning a TResult, in Jint.Delegates.
 */
using System;

namespace Jint.Delegates
{
    public delegate TResult Func<T1, T2, TResult>(T1 t1, T2 t2);
}
