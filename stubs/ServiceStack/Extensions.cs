// Stand-in for the ServiceStack.Common/Client helpers that ServiceStack.Text lacks (not served).
using System.Reflection;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;

namespace ServiceStack
{
    public static class EnumExtensions
    {
        /// <summary>The member's Description attribute text, else its name.</summary>
        public static string ToDescription(this Enum value)
        {
            var member = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            return member?.GetDescription() ?? value.ToString();
        }
    }

    public static class AttributeExtensions
    {
        public static string GetDescription(this MemberInfo member) =>
            member.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>()?.Description
            ?? member.GetCustomAttribute<DataAnnotations.DescriptionAttribute>()?.Description;

        public static string GetDescription(this Type type) => ((MemberInfo)type).GetDescription();
    }

    public static class EnumerableExtensions
    {
        public static bool IsEmpty<T>(this ICollection<T> collection) => collection == null || collection.Count == 0;

        public static HashSet<T> ToSet<T>(this IEnumerable<T> items) => new(items);
    }

    /// <summary>
    /// GetId reads only a property named Id on the runtime type and gives null for a null entity,
    /// while ServiceStack's also honours IHasId and [PrimaryKey].
    /// </summary>
    public static class IdUtils
    {
        /// <summary>The value of the entity's Id property.</summary>
        public static object GetId<T>(this T entity) =>
            entity?.GetType().GetProperty("Id")?.GetValue(entity);
    }

    public static class ServiceRoutesExtensions
    {
        public static bool IsSubclassOfRawGeneric(this Type type, Type generic)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if ((t.IsGenericType ? t.GetGenericTypeDefinition() : t) == generic)
                    return true;
            }
            return false;
        }
    }

    public static class ClaimUtils
    {
        public static bool HasRole(this ClaimsPrincipal principal, string role) => principal?.IsInRole(role) == true;
    }
}

namespace ServiceStack.Blazor
{
    public static class BlazorClaimUtils
    {
        public static bool IsAuthenticated(this AuthenticationState state) => state?.User?.Identity?.IsAuthenticated == true;
    }
}
