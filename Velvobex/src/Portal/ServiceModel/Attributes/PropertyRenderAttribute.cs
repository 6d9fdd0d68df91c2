/*
 * Attribute giving a property its RenderType, with a static helper to read it back.
 */
using System;
using System.Reflection;

namespace Velvobex.Portal.ServiceModel.Attributes;

public class PropertyRenderAttribute : Attribute
{
    public PropertyRenderAttribute(RenderType renderType)
    {
        RenderType = renderType;
    }

    public RenderType RenderType { get; set; }

    /// <summary>
    /// GetCustomAttribute returns null when the property has no such attribute.
    /// </summary>
    public static PropertyRenderAttribute GetAttribute(PropertyInfo property)
    {
        return property.GetCustomAttribute<PropertyRenderAttribute>();
    }
}
