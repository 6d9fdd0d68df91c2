/*
 * Parameterless void delegate declared in the Jint.Delegates namespace.
 */
using System;

namespace Jint.Delegates
{
    public delegate void Action();
}
