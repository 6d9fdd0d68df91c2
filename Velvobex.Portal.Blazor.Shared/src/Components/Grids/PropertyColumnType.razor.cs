/*
 * Defines a grid column bound to a model property given as a lambda. The header text and property
 * name are derived from that lambda, and values are read from model instances by walking its
 * property chain with reflection. Visibility starts from InitialVisible.
 */
using System.Linq.Expressions;
using System.Reflection;
using Humanizer;
using Microsoft.AspNetCore.Components;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids;

public class PropertyColumnType<TModel, TPropertyType> : ColumnBase<TModel>,
    Interfaces.IColumn<TModel>
{
    [Parameter] public string Name { get; set; }

    [Parameter] public Expression<Func<TModel, TPropertyType>> Property { get; set; }

    /// <summary>
    ///     Column visible when rendering grid.
    /// </summary>
    [Parameter] public bool InitialVisible { get; set; } = true;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // InitialVisible is applied only while the base class reports isFirstRender, not on every
        // parameter set.
        if (isFirstRender)
        {
            Visible = InitialVisible;
        }
    }
    
    protected string GetName(Expression<Func<TModel, TPropertyType>> property)
    {
        if (!string.IsNullOrWhiteSpace(Name))
        {
            return Name;
        }

        return GetPropertyInfo(property).Name;
    }

    /// <summary>
    /// Collects the member chain from the outermost access inward, reverses it, then reads each
    /// property from the model in turn. For m =&gt; m.Customer.City the chain City, Customer
    /// becomes Customer, City; if Customer is null the method returns default instead of throwing.
    /// A field in the chain throws InvalidOperationException.
    /// </summary>
    protected TPropertyType GetValue(Expression<Func<TModel, TPropertyType>> property, TModel model)
    {
        // Traverse the expression tree to get the property access
        var propertyAccessors = new List<MemberExpression>();
        Expression expr = property.Body;
        // Strips outer Convert nodes, such as the boxing conversion added when TPropertyType is
        // object.
        while (expr is UnaryExpression { NodeType: ExpressionType.Convert or ExpressionType.ConvertChecked } unary)
        {
            expr = unary.Operand;
        }

        // The loop stops at the first non-member node (normally the lambda parameter), so a
        // method-call body leaves the chain empty or partial.
        while (expr is MemberExpression member)
        {
            propertyAccessors.Add(member);
            expr = member.Expression;
        }

        propertyAccessors.Reverse();

        object obj = model;
        foreach (MemberExpression propertyAccessor in propertyAccessors)
        {
            if (propertyAccessor.Member is not PropertyInfo propInfo)
            {
                throw new InvalidOperationException("Expression is not a property.");
            }

            obj = propInfo.GetValue(obj);

            if (obj == null)
            {
                return default;
            }
        }

        return (TPropertyType) obj;
    }
    
    /// <summary>
    /// Walks inward from the body and returns the first property found, which is the outermost one:
    /// for m =&gt; m.Customer.City it is City. It steps past fields and unwraps unary nodes; any
    /// other node throws ArgumentException.
    /// </summary>
    protected PropertyInfo GetPropertyInfo(Expression<Func<TModel, TPropertyType>> property)
    {
        Expression current = property.Body;
        while (current != null)
        {
            if (current is MemberExpression memberExpression)
            {
                if (memberExpression.Member is PropertyInfo propertyInfo)
                {
                    return propertyInfo;
                }

                current = memberExpression.Expression;
            }
            else if (current is UnaryExpression unaryExpression)
            {
                current = unaryExpression.Operand;
            }
            else
            {
                break;
            }
        }

        throw new ArgumentException("The expression is not a valid member access expression.", 
            nameof(property));
    }

    /// <summary>
    /// A supplied Name is also humanized and title-cased, whereas GetPropertyName always uses the
    /// property itself.
    /// </summary>
    public override string GetName()
    {
        return GetName(Property).Humanize().ToTitleCase();
    }
    
    public override string GetPropertyName()
    {
        return GetPropertyInfo(Property).Name;
    }

}
