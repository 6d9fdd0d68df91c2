/*
 * Attribute carrying a colour string for a field, with extensions that find it on a type's named
 * field and read its colour.
 */
using System;
using System.Linq;

namespace Velvobex.Portal.ServiceModel.Attributes;

public sealed class HtmlColourAttribute : Attribute
{
    public string Colour { get; }

    public HtmlColourAttribute(string colour)
    {
        Colour = colour;
    }
}

public static class HtmlColourAttributeExtensions
{
    /// <summary>
    /// Only a public field returned by GetField is examined, without inherited attributes; the
    /// result is null when that field has no colour attribute.
    /// </summary>
    public static HtmlColourAttribute GetHtmlColourAttribute(this Type type, string field)
    {
        return type.GetField(field)
             .GetCustomAttributes(typeof(HtmlColourAttribute), false)
             .OfType<HtmlColourAttribute>()
             .FirstOrDefault();
    }
  
    public static string ToColour(this HtmlColourAttribute attribute)
    {
        if (attribute == null)
        {
            throw new ArgumentNullException("attribute");
        }
        return attribute.Colour;
    }
}
