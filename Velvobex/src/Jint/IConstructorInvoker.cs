/*
 * Takes a type and its arguments and yields the ConstructorInfo to use.
 */
using System;
using System.Reflection;

namespace Jint
{
    public interface IConstructorInvoker
    {
        ConstructorInfo Invoke(Type type, object[] parameters);
    }
}
