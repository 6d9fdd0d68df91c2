namespace Velvobex.Portable.Serialization;

/// <summary>
/// Represents a method that takes two arguments and returns a value.
/// </summary>
/// <typeparam name="T1">The type of the first argument of the method that this delegate encapsulates.</typeparam>
/// <typeparam name="T2">The type of the second argument of the method that this delegate encapsulates.</typeparam>
/// <typeparam name="TResult">The type of the return value of the method that this delegate encapsulates.</typeparam>
/// <param name="arg1">The first parameter of the method that this function encapsulates.</param>
/// <param name="arg2">The second parameter of the method that this function encapsulates.</param>
/// <returns>The return value of the method that this function encapsulates.</returns>
public delegate TResult Function<in T1, in T2, out TResult>(T1 arg1, T2 arg2);
