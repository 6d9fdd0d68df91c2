/*
 * Property marker holding an order and a row; the row is 1 unless given, so AutoFormProperty(2)
 * means order 2, row 1.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public class AutoFormPropertyAttribute : Attribute{

    public AutoFormPropertyAttribute(int order, int row = 1) {
        Order = order;
        Row = row;
    }

    public int Order { get; }
    public int Row { get; }
}
