/*
 * Provides a base for string-property columns, with CSS, default icon and icon-size parameters.
 * GetIcon uses reflection to read the value that a property expression points to.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Interfaces;
using Humanizer;


namespace Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;

public class StringIconColumnType<TModel> : PropertyColumnType<TModel, string>, IColumn<TModel>
{
    [Parameter] public string? Css { get; set; }
    [Parameter] public string? DefaultIcon { get; set; }
    [Parameter] public string? IconSize { get; set; }

    /// <summary>
    /// Collects the member chain from the expression body outward, reverses it, then reads each
    /// property from the model downward. For m =&gt; m.Status.Icon it reads model.Status, then that
    /// object's Icon. It returns null as soon as any step yields null, and throws if a step is a
    /// field rather than a property.
    /// </summary>
    protected string? GetIcon(Expression<Func<TModel, string>> property, TModel model)
    {
                object? result = model;
                List<MemberExpression> memberExpressions = new ();

                Expression expression = property.Body;

                while (expression is MemberExpression memberExpression)
                {
                    memberExpressions.Add(memberExpression);
                    expression = memberExpression.Expression;
                }

                memberExpressions.Reverse();

                foreach (MemberExpression memberExpression in memberExpressions)
                {
                    PropertyInfo? propertyInfo = memberExpression.Member as PropertyInfo;
                    if (propertyInfo == null)
                    {
                        throw new InvalidOperationException("Expression is not a property.");
                    }

                    result = propertyInfo.GetValue(result);

                    if (result == null)
                        return null;
                }

                return (string?)result;
    }
}
