/*
 * Void delegate of two typed arguments, in the Jint.Delegates namespace.
 */
using System;

namespace Jint.Delegates
{
    public delegate void Action<T1, T2>(T1 t1, T2 t2);
}
