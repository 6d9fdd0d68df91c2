// Stand-in for ServiceStack.DataAnnotations (ServiceStack.Interfaces is not served).
namespace ServiceStack.DataAnnotations;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
public class IgnoreAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class PrimaryKeyAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
public class AliasAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}

/// <summary>
/// This keeps only a maximum, while ServiceStack's version also offers a minimum length.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class StringLengthAttribute(int maximumLength) : Attribute
{
    public const int MaxText = int.MaxValue;
    public int MaximumLength { get; } = maximumLength;
}

[AttributeUsage(AttributeTargets.Property)]
public class CustomSelectAttribute(string sql) : Attribute
{
    public string Sql { get; } = sql;
}

[AttributeUsage(AttributeTargets.All)]
public class DescriptionAttribute(string description) : Attribute
{
    public string Description { get; } = description;
}
