// Part of the stand-in for the portal's API server: reads and compares values as the client writes
// them (plain text for strings and numbers, JSV for dates, enums and lists).
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.Text;

namespace Velvobex.PortalServer;

public static class Values
{
    /// <summary>A value as text for comparing: enums as numbers, dates in ISO form, numbers invariant.</summary>
    public static string Text(object value) => value switch
    {
        null => null,
        string s => s,
        Enum e => Convert.ToInt64(e).ToString(CultureInfo.InvariantCulture),
        DateTime d => d.ToString("O"),
        DateTimeOffset d => d.ToString("O"),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString(),
    };

    /// <summary>Two ids or names alike, ignoring case; null as empty.</summary>
    public static bool Same(string a, string b) => string.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);

    /// <summary>A query string or route value as the type; JSV for what is not plain text.</summary>
    public static object Parse(string text, Type type)
    {
        if (type == typeof(string))
            return text;
        var underlying = Nullable.GetUnderlyingType(type) ?? type;
        if (text.Length == 0)
            return underlying == type && type.IsValueType ? Activator.CreateInstance(type) : null;
        if (underlying.IsEnum)
            return Enum.Parse(underlying, text, true);
        if (typeof(IEnumerable).IsAssignableFrom(type) && !text.StartsWith('['))
            text = "[" + text + "]";
        return TypeSerializer.DeserializeFromString(text, type)
            ?? throw new FormatException($"'{text}' is not a {underlying.Name}.");
    }

    /// <summary>The value as the type, or false when it cannot be made one.</summary>
    public static bool TryCoerce(object value, Type type, out object result)
    {
        result = null;
        var underlying = Nullable.GetUnderlyingType(type) ?? type;
        try
        {
            if (value == null)
                return underlying != type || !type.IsValueType;
            if (type.IsInstanceOfType(value))
                result = value;
            else if (type == typeof(string))
                result = Text(value);
            else if (value is string s)
                result = Parse(s, type);
            else if (underlying.IsEnum)
                result = Enum.ToObject(underlying, Convert.ToInt64(value));
            else if (value is Enum e && underlying.IsPrimitive)
                result = Convert.ChangeType(Convert.ToInt64(e), underlying);
            else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(underlying))
                result = Convert.ChangeType(value, underlying, CultureInfo.InvariantCulture);
            else if (underlying == typeof(Guid))
                result = Guid.Parse(Text(value));
            else
                result = value.ConvertTo(type);
            return result != null;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>What a request leaves unset: null or a value type's default.</summary>
    public static bool IsDefault(object value) =>
        value == null || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())));

    /// <summary>What the client leaves out: null, an empty list, or a value type's default.</summary>
    public static bool IsEmpty(object value) => value switch
    {
        null => true,
        string => false,
        IEnumerable e => !e.GetEnumerator().MoveNext(),
        _ => value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())),
    };

    /// <summary>
    /// The properties a request carries: public, readable, not [IgnoreDataMember] and not declared
    /// by the framework's answer types (QueryList, QuerySingleton) that some requests derive from;
    /// the Id of IdSource (same namespace) is carried.
    /// </summary>
    public static IEnumerable<PropertyInfo> Carried(Type type) => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
        .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<IgnoreDataMemberAttribute>() == null
            && p.Name != "Context" && (p.DeclaringType?.Namespace != typeof(Velvobex.Portal.ServiceModel.Objects.QueryList<>).Namespace || p.Name == "Id"))
        .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase).Select(g => g.First());

    /// <summary>
    /// Sets the target's properties from the source's properties of the same name, but from the
    /// values skip names (nulls, or the defaults a request leaves unset). Bytes go only into bytes.
    /// </summary>
    public static int Copy(object source, object target, Predicate<object> skip, params string[] except)
    {
        var count = 0;
        foreach (var p in Carried(source.GetType()).Where(p => !except.Contains(p.Name, StringComparer.OrdinalIgnoreCase)))
        {
            var to = target.GetType().GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            var value = p.GetValue(source);
            if (to?.CanWrite != true || skip?.Invoke(value) == true || (value is byte[] && to.PropertyType != typeof(byte[]))
                || !TryCoerce(value, to.PropertyType, out var converted))
                continue;
            to.SetValue(target, converted);
            count++;
        }
        return count;
    }
}
