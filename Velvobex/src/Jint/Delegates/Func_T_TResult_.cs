/*
 * Delegate of one typed argument returning a TResult, in Jint.Delegates.
 */
using System;

namespace Jint.Delegates
{
    public delegate TResult Func<T, TResult>(T t);
}
