/*
 * Maps a full type name to a Type.
 */
using System;

namespace Jint
{
    public interface ITypeResolver
    {
        Type ResolveType(string fullname);
    }
}
