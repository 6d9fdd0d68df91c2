using System;

namespace Velvobex.Portal.ServiceModel.Attributes;

/// <summary>The prefix of the translation keys of a component, in place of its full type name.</summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public sealed class StringLocalizerKeyAttribute : Attribute
{
    public StringLocalizerKeyAttribute(string key)
    {
        Key = key;
    }

    public string Key { get; }
}
