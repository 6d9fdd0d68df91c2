// Stand-in for the ServiceStack.Interfaces attributes that request DTOs carry (the package is not served).
namespace ServiceStack;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class RouteAttribute : Attribute
{
    public RouteAttribute(string path) : this(path, null) { }
    public RouteAttribute(string path, string verbs) { Path = path; Verbs = verbs; }
    public string Path { get; set; }
    public string Verbs { get; set; }

    /// <summary>True when this route answers the verb (a route without verbs answers all).</summary>
    public bool Matches(string verb) =>
        string.IsNullOrEmpty(Verbs) || Verbs.Split(',', ' ').Any(v => v.Trim().Equals(verb, StringComparison.OrdinalIgnoreCase));
}

/// <summary>
/// This only holds ContentType, while ServiceStack's AddHeaderAttribute is a request filter that
/// sets the header on the response.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class AddHeaderAttribute : Attribute
{
    public string ContentType { get; set; }
}

public enum QueryTerm { Default = 0, And = 1, Or = 2, Ensure = 3 }

[AttributeUsage(AttributeTargets.Class)]
public class QueryDataAttribute : Attribute
{
    public QueryDataAttribute() { }
    public QueryDataAttribute(QueryTerm defaultTerm) { DefaultTerm = defaultTerm; }
    public QueryTerm DefaultTerm { get; set; }
}

[AttributeUsage(AttributeTargets.Property)]
public class QueryDataFieldAttribute : Attribute
{
    public QueryTerm Term { get; set; }
    public string Condition { get; set; }
    public string Field { get; set; }
}

/// <summary>
/// Like the other Validate attributes below, this is only a marker, while ServiceStack's versions
/// name a validator that its server runs.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ValidateNotEmptyAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Property)]
public class ValidateEmailAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Property)]
public class ValidateMaximumLengthAttribute(int max) : Attribute
{
    public int Max { get; } = max;
}

[AttributeUsage(AttributeTargets.Property)]
public class ValidateMinimumLengthAttribute(int min) : Attribute
{
    public int Min { get; } = min;
}

[AttributeUsage(AttributeTargets.Property)]
public class ValidateGreaterThanAttribute(int value) : Attribute
{
    public int Value { get; } = value;
}

[AttributeUsage(AttributeTargets.Property)]
public class ValidateLessThanOrEqualAttribute(int value) : Attribute
{
    public int Value { get; } = value;
}

[AttributeUsage(AttributeTargets.Property)]
public class ValidateRegularExpressionAttribute(string pattern) : Attribute
{
    public string Pattern { get; } = pattern;
    public string Message { get; set; }
}
