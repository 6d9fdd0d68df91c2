/*
 * Reads one typed value from the current page's query string. The current URI is made absolute and
 * its query parsed. The value under the key is converted only when T is int, string or decimal.
 * Any other T, a missing key or a failed parse gives default and false.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using System;
using System.Net.Http;

using ServiceStack;
using ServiceStack.Text;
using ServiceStack.Web;

using Velvobex.Portal.ServiceModel.Utility;

namespace Velvobex.Portal.Blazor.Shared.Extensions
{
    public static class NavigationManagerExtensions
    {
        public static bool TryGetQueryString<T>(this NavigationManager navManager, string key, out T value)
        {
            var uri = navManager.ToAbsoluteUri(navManager.Uri);

            if (QueryHelpers.ParseQuery(uri.Query).TryGetValue(key, out var valueFromQueryString))
            {

                // The StringValues converts to a comma-joined string, so "?page=5&page=6" yields
                // "5,6" and the int parse fails, while a string T would return "5,6".
                if (typeof(T) == typeof(int) && int.TryParse(valueFromQueryString, out var valueAsInt))
                {
                    // T is unconstrained, so the value is boxed to object before the cast; the
                    // typeof check makes that cast valid.
                    value = (T)(object)valueAsInt;
                    return true;
                }

                if (typeof(T) == typeof(string))
                {
                    value = (T)(object)valueFromQueryString.ToString();
                    return true;
                }

                // decimal.TryParse here uses the current culture, so the decimal separator it
                // accepts depends on that culture.
                if (typeof(T) == typeof(decimal) && decimal.TryParse(valueFromQueryString, out var valueAsDecimal))
                {
                    value = (T)(object)valueAsDecimal;
                    return true;
                }
            }

            value = default;
            return false;
        }
    }
}
