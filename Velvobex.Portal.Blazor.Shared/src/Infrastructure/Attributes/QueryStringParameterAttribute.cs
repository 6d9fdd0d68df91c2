/*
 * Marks a property with an optional query string key name; it can be applied at most once and is
 * inherited. The parameterless constructor leaves Name null.
 */
using System;

using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure.Attributes
{
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class QueryStringParameterAttribute : Attribute
    {
        public QueryStringParameterAttribute()
        {
        }

        public QueryStringParameterAttribute(string name)
        {
            this.Name = name;
        }

        public string Name { get; }
    }
}
