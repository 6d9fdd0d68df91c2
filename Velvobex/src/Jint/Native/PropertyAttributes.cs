/*
 * Property attribute flags; None is 0 and the rest are single bits, so ReadOnly | DontDelete is 5.
 */
using System;

namespace Jint.Native;

[Flags]
public enum PropertyAttributes
{
    None = 0,
    ReadOnly = 1,
    DontEnum = 2,
    DontDelete = 4
}
