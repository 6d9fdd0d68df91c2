/*
 * Engine option flags; each value is its own bit, so Strict | Ecmascript5 gives 0x5.
 */
using System;

namespace Jint
{
	[Flags]
	public enum JintOptions
	{
		Strict = 0x1,
		Ecmascript3 = 0x2,
		Ecmascript5 = 0x4,
	}
}
